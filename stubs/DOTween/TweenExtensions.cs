// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (DG.Tweening): chained settings, callbacks and control of a tween.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            t.easeOvershootOrAmplitude = amplitude;
            t.easePeriod = period;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || t.startupDone || t.sequenceParent != null) return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.startupDone && t.sequenceParent == null) t.isRelative = true;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || t.startupDone || t.sequenceParent != null) return t;
            t.delay = delay;
            t.delayComplete = delay <= 0f;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStepComplete = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onKill = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.Insert(s.duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s?.Insert(s.lastTweenInsertTime, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Like DOTween, a null, dead or nested tween is ignored.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete)
            {
                DOTween.Complete(t);
                if (t.autoKill && t.loops >= 0) return;
            }
            DOTween.Despawn(t);
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static T Play<T>(this T t) where T : Tween
        {
            // This only sets isPlaying. DOTween's Play can also fire the tween's OnPlay callback.
            if (t != null && t.active && t.sequenceParent == null && !t.isComplete) t.isPlaying = true;
            return t;
        }

        /// <summary>
        /// Like ElapsedPercentage and Duration below, this reads the tween directly. A null tween
        /// throws, and a killed tween still reports its values, whereas DOTween logs a warning and
        /// returns 0 for both.
        /// </summary>
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (!includeLoops) return t.position;
            int loopsToCount = t.position >= t.duration ? t.completedLoops - 1 : t.completedLoops;
            return loopsToCount * t.duration + t.position;
        }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (!includeLoops) return t.duration > 0f ? t.position / t.duration : 0f;
            float full = t.fullDuration;
            return full <= 0f || float.IsInfinity(full) ? 0f : t.Elapsed() / full;
        }

        public static float Duration(this Tween t, bool includeLoops = true) =>
            !includeLoops ? t.duration : t.loops == -1 ? float.PositiveInfinity : t.duration * t.loops;
    }
}
