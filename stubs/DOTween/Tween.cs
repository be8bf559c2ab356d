// Stand-in for DOTween's Tween (DG.Tweening): the shared timeline of tweeners and sequences (delay, loops, callbacks).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        public TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;
        public object target;

        internal float duration, delay, elapsedDelay, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float easeOvershootOrAmplitude = 1.70158f, easePeriod;
        internal bool isRelative, isIndependentUpdate, autoKill = true;
        internal bool active = true, isPlaying = true, delayComplete = true, startupDone, playedOnce, isComplete;
        internal Sequence sequenceParent;
        internal float sequencedPosition, sequencedEndPosition;

        internal float fullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        // Captures start values; false when the tween can't run (it is then killed).
        internal abstract bool Startup();

        // Applies the current position; true when the tween failed and must be killed.
        internal abstract bool ApplyTween(float prevPosition, int prevCompletedLoops, int newCompletedSteps, bool useInversePosition, bool isUpdate);

        /// <summary>
        /// This stub always catches the error, while DOTween does so only while DOTween.useSafeMode
        /// is on and otherwise lets the exception propagate.
        /// </summary>
        internal static void Call(TweenCallback callback)
        {
            // DOTween's safe mode: an error inside a callback is logged, the tween goes on.
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("An error inside a tween callback was taken care of: " + e); }
        }

        // One frame of a top-level tween; true when it must be killed.
        internal bool Update(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return false;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
                if (dt <= 0f) return false;
            }
            if (!startupDone)
            {
                if (!Startup()) return true;
                startupDone = true;
            }
            float toPosition = position;
            bool wasEndPosition = toPosition >= duration;
            int toCompletedLoops = completedLoops;
            if (duration <= 0f)
            {
                toPosition = 0f;
                toCompletedLoops = loops == -1 ? completedLoops + 1 : loops;
            }
            else
            {
                toPosition += dt;
                while (toPosition >= duration && (loops == -1 || toCompletedLoops < loops))
                {
                    toPosition -= duration;
                    toCompletedLoops++;
                }
                if (wasEndPosition) toCompletedLoops--;
                if (loops != -1 && toCompletedLoops >= loops) toPosition = duration;
            }
            return DoGoto(toPosition, toCompletedLoops, true);
        }

        // Moves to a time on the full timeline (a sequence driving its children, or Complete).
        internal bool Goto(float to, bool isUpdate)
        {
            delayComplete = true;
            elapsedDelay = delay;
            int toCompletedLoops = duration <= 0f ? 1 : Mathf.FloorToInt(to / duration);
            float toPosition = duration <= 0f ? 0f : to % duration;
            if (loops != -1 && toCompletedLoops >= loops)
            {
                toCompletedLoops = loops;
                toPosition = duration;
            }
            else if (toPosition >= duration) toPosition = 0f;
            return DoGoto(toPosition, toCompletedLoops, isUpdate);
        }

        // isUpdate: a playing update (OnStart and OnStepComplete fire); otherwise a jump.
        internal bool DoGoto(float toPosition, int toCompletedLoops, bool isUpdate, bool fireUpdate = true)
        {
            if (!startupDone)
            {
                if (!Startup()) return true;
                startupDone = true;
            }
            if (!playedOnce && isUpdate)
            {
                playedOnce = true;
                if (onStart != null)
                {
                    Call(onStart);
                    if (!active) return true;
                }
            }

            float prevPosition = position;
            int prevCompletedLoops = completedLoops;
            completedLoops = toCompletedLoops;
            bool wasComplete = isComplete;
            if (loops != -1) isComplete = completedLoops == loops;
            int newCompletedSteps = 0;
            if (isUpdate) newCompletedSteps = completedLoops > prevCompletedLoops ? completedLoops - prevCompletedLoops : 0;
            else if (this is Sequence) newCompletedSteps = Math.Abs(prevCompletedLoops - toCompletedLoops);

            position = toPosition;
            if (position > duration) position = duration;
            else if (position <= 0f) position = completedLoops > 0 || isComplete ? duration : 0f;
            if (isPlaying) isPlaying = !isComplete;

            bool useInversePosition = loopType == LoopType.Yoyo
                && (position < duration ? completedLoops % 2 != 0 : completedLoops % 2 == 0);
            if (ApplyTween(prevPosition, prevCompletedLoops, newCompletedSteps, useInversePosition, isUpdate)) return true;

            if (onUpdate != null && fireUpdate) Call(onUpdate);
            if (newCompletedSteps > 0 && isUpdate && onStepComplete != null)
                for (int i = 0; i < newCompletedSteps; i++) Call(onStepComplete);
            if (isComplete && !wasComplete && onComplete != null) Call(onComplete);
            return autoKill && isComplete;
        }
    }
}
