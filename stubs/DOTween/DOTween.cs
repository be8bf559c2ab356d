// Stand-in for DOTween's DOTween and DOVirtual (DG.Tweening): tween creation, KillAll, and the hidden driver that advances tweens each frame.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> _active = new List<Tween>();
        private static DOTweenComponent _driver;

        public static void Init() => EnsureDriver();

        /// <summary>
        /// Empty in this stub, so both numbers are ignored and the tween list simply grows as
        /// needed, while DOTween uses them to size its pools of tweeners and sequences.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            AddActive(s);
            return s;
        }

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, null);

        public static int KillAll(bool complete = false)
        {
            EnsureDriver();
            var all = _active.FindAll(t => t.active && t.sequenceParent == null);
            foreach (var t in all) t.Kill(complete);
            Prune();
            return all.Count;
        }

        private static void EnsureDriver()
        {
            if (_driver != null) return;
            // A new engine (EngineLoop.Reset destroyed the old driver) starts with no tweens.
            _active.Clear();
            var go = new GameObject("[DOTween]");
            _driver = go.AddComponent<DOTweenComponent>();
            Object.DontDestroyOnLoad(go);
        }

        internal static void AddActive(Tween t)
        {
            EnsureDriver();
            _active.Add(t);
        }

        private static void Prune() => _active.RemoveAll(t => !t.active || t.sequenceParent != null);

        internal static void Despawn(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            if (t.onKill != null) Tween.Call(t.onKill);
            if (t is Sequence s)
                foreach (var child in s.children) Despawn(child);
        }

        internal static void Complete(Tween t)
        {
            if (t.loops == -1 || t.isComplete) return;
            bool failed = t.DoGoto(t.duration, t.loops, false);
            t.isPlaying = false;
            if (failed || t.autoKill) Despawn(t);
        }

        // Tweens made during this loop (in callbacks) are advanced in the same frame, as DOTween does.
        internal static void UpdateAll()
        {
            for (int i = 0; i < _active.Count; i++)
            {
                var t = _active[i];
                if (!t.active || !t.isPlaying || t.sequenceParent != null) continue;
                if (t.Update(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime)) Despawn(t);
            }
            Prune();
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Every tween advances here in Update by plain Time.deltaTime or Time.unscaledDeltaTime,
        /// while DOTween also drives LateUpdate and FixedUpdate tweens and scales time by
        /// DOTween.timeScale, which this stub does not do.
        /// </summary>
        private void Update() => DOTween.UpdateAll();
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float val = from;
            return DOTween.To(() => val, x => val = x, to, duration).OnUpdate(() => onVirtualUpdate(val));
        }
    }
}
