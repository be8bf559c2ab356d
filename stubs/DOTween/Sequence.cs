// Stand-in for DOTween's Sequence (DG.Tweening): nested tweens placed on one timeline.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        internal List<Tween> children = new List<Tween>();
        internal float lastTweenInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void Insert(float atPosition, Tween t)
        {
            if (!active || startupDone || t == null || !t.active || t.sequenceParent != null) return;
            atPosition += t.delay;
            lastTweenInsertTime = atPosition;
            t.sequenceParent = this;
            if (t.loops == -1) t.loops = 1;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0f;
            t.delayComplete = true;
            t.sequencedPosition = atPosition;
            t.sequencedEndPosition = atPosition + t.duration * t.loops;
            if (t.sequencedEndPosition > duration) duration = t.sequencedEndPosition;
            children.Add(t);
        }

        internal override bool Startup()
        {
            if (children.Count == 0 && onStart == null && onUpdate == null && onStepComplete == null && onComplete == null && onKill == null)
                return false;
            children = children.OrderBy(c => c.sequencedPosition).ToList();
            return true;
        }

        internal override bool ApplyTween(float prevPosition, int prevCompletedLoops, int newCompletedSteps, bool useInversePosition, bool isUpdate)
        {
            float prevPos = prevPosition, newPos = position;
            if (easeType != Ease.Linear)
            {
                prevPos = duration * EaseManager.Evaluate(this, prevPos);
                newPos = duration * EaseManager.Evaluate(this, newPos);
            }
            float from, to = 0f;
            bool prevPosIsInverse = loopType == LoopType.Yoyo
                && (prevPos < duration ? prevCompletedLoops % 2 != 0 : prevCompletedLoops % 2 == 0);
            if (newCompletedSteps > 0)
            {
                int completed = completedLoops;
                float pos = position;
                from = prevPos;
                if (isUpdate)
                {
                    // Runs every loop that ended during this update to its end.
                    for (int i = 0; i < newCompletedSteps; i++)
                    {
                        if (i > 0) from = to;
                        else if (prevPosIsInverse) from = duration - from;
                        to = prevPosIsInverse ? 0f : duration;
                        if (ApplyInternalCycle(from, to, isUpdate)) return true;
                        if (loopType == LoopType.Yoyo) prevPosIsInverse = !prevPosIsInverse;
                    }
                    if (completed != completedLoops || Math.Abs(pos - position) > float.Epsilon) return !active;
                }
                else
                {
                    if (loopType == LoopType.Yoyo && newCompletedSteps % 2 != 0)
                    {
                        prevPosIsInverse = !prevPosIsInverse;
                        prevPos = duration - prevPos;
                    }
                    newCompletedSteps = 0;
                }
            }
            if (newCompletedSteps == 1 && isComplete) return false;
            if (newCompletedSteps > 0 && !isComplete)
            {
                from = useInversePosition ? duration : 0f;
                // A restarting loop first rewinds every nested tween.
                if (loopType == LoopType.Restart && to > 0f && ApplyInternalCycle(duration, 0f, false)) return true;
            }
            else from = useInversePosition ? duration - prevPos : prevPos;
            return ApplyInternalCycle(from, useInversePosition ? duration - newPos : newPos, isUpdate);
        }

        private bool ApplyInternalCycle(float fromPos, float toPos, bool isUpdate)
        {
            if (toPos < fromPos)
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    if (!active) return true;
                    var t = children[i];
                    if (t.sequencedEndPosition < toPos || t.sequencedPosition > fromPos || !t.startupDone) continue;
                    float gotoPos = Math.Max(0f, toPos - t.sequencedPosition);
                    if (t.Goto(gotoPos, isUpdate) && RemoveFailed(i)) return true;
                }
            }
            else
            {
                for (int i = 0; i < children.Count; i++)
                {
                    if (!active) return true;
                    var t = children[i];
                    if (t.sequencedPosition > toPos
                        || t.sequencedPosition > 0f && t.sequencedEndPosition <= fromPos
                        || t.sequencedPosition <= 0f && t.sequencedEndPosition < fromPos) continue;
                    float gotoPos = Math.Max(0f, toPos - t.sequencedPosition);
                    if (toPos >= t.sequencedEndPosition && gotoPos < t.fullDuration) gotoPos = t.fullDuration;
                    if (t.Goto(gotoPos, isUpdate))
                    {
                        if (RemoveFailed(i)) return true;
                        i--;
                    }
                }
            }
            return false;
        }

        // A failed nested tween (destroyed target) is dropped; true when the whole sequence must go.
        private bool RemoveFailed(int i)
        {
            // Unlike DOTween, where a setting can make any failed nested tween kill the whole
            // sequence, the sequence here is only killed when its last child fails and it has no
            // callbacks.
            if (children.Count == 1 && onStart == null && onUpdate == null && onStepComplete == null && onComplete == null && onKill == null)
                return true;
            var t = children[i];
            children.RemoveAt(i);
            DOTween.Despawn(t);
            return false;
        }
    }
}
