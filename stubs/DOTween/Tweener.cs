// Stand-in for DOTween's Tweener and TweenerCore (DG.Tweening): a value eased from its start to an end through a getter and setter.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        // Sets new start and end values and rewinds the tween (without pausing it).
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly Func<T, T, T> _add;
        private T _startValue, _endValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, object target)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
            _add = add;
            this.duration = duration;
            this.target = target;
            DOTween.AddActive(this);
        }

        private bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        internal override bool Startup()
        {
            if (TargetDestroyed) return false;
            _startValue = _getter();
            if (isRelative) _endValue = _add(_startValue, _endValue);
            return true;
        }

        internal override bool ApplyTween(float prevPosition, int prevCompletedLoops, int newCompletedSteps, bool useInversePosition, bool isUpdate)
        {
            if (TargetDestroyed) return true;
            float p = useInversePosition ? duration - position : position;
            _setter(_lerp(_startValue, _endValue, EaseManager.Evaluate(this, p)));
            return false;
        }

        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1f)
        {
            // A value of another type throws InvalidCastException here, whereas DOTween logs an
            // error and returns the tween unchanged.
            _startValue = (T)newStartValue;
            _endValue = (T)newEndValue;
            if (newDuration > 0f) duration = newDuration;
            startupDone = true;
            DoGoto(0f, 0, false, false);
            return this;
        }
    }
}
