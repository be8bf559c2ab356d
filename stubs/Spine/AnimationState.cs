// Stand-in for Spine's AnimationState and TrackEntry (Spine): tracks of timed animations that raise Complete each time a track passes the duration and End when replaced or cleared.
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry next;
        internal float delay, animationLast = -1f;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float TrackTime { get; set; }
        public bool IsComplete => TrackTime >= Animation.Duration;

        public event AnimationState.TrackEntryDelegate Complete, End;

        internal void OnComplete() => Complete?.Invoke(this);
        internal void OnEnd() => End?.Invoke(this);
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();
        internal object owner;

        public AnimationState(SkeletonData data) { _data = data; }

        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < _tracks.Count ? _tracks[trackIndex] : null;

        // Replaces the track's animation: the current entry ends, queued ones are dropped.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(trackIndex, _data.GetAnimation(animationName), loop);
            while (_tracks.Count <= trackIndex) _tracks.Add(null);
            var current = _tracks[trackIndex];
            _tracks[trackIndex] = entry;
            if (current != null) current.OnEnd();
            return entry;
        }

        // Queues an animation after the track's last entry; delay <= 0 means at its end (plus the negative delay).
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null) last = last.next;
            var entry = new TrackEntry(trackIndex, _data.GetAnimation(animationName), loop);
            if (delay <= 0f)
            {
                float duration = last.Animation.Duration;
                if (duration != 0f) delay += last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : duration;
                else delay = 0f;
            }
            entry.delay = delay;
            last.next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            _tracks[trackIndex] = null;
            current.OnEnd();
        }

        public void ClearTracks()
        {
            for (int i = 0; i < _tracks.Count; i++) ClearTrack(i);
        }

        /// <summary>
        /// Complete is raised from Update here, unlike Spine, whose Update only moves time on and
        /// whose Complete events are sent while the state is applied (Apply). No mixing between an
        /// ending entry and the next is done either.
        /// </summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                float remaining = delta;
                var entry = _tracks[i];
                while (entry != null)
                {
                    float step = remaining * entry.TimeScale;
                    var next = entry.next;
                    if (next != null && next.delay - entry.TrackTime <= step)
                    {
                        // The queued entry takes over when the current one reaches its delay; the rest of the time goes to it.
                        float used = System.Math.Max(0f, next.delay - entry.TrackTime);
                        if (!Advance(entry, used)) break;
                        remaining = entry.TimeScale > 0f ? remaining - used / entry.TimeScale : remaining;
                        _tracks[i] = next;
                        entry.next = null;
                        next.delay = 0f;
                        entry.OnEnd();
                        if (_tracks[i] != next) break;
                        entry = next;
                        continue;
                    }
                    Advance(entry, step);
                    break;
                }
            }
        }

        // Moves the entry's time on and raises Complete once if it passed the end; false if a handler replaced it.
        private bool Advance(TrackEntry entry, float step)
        {
            float last = entry.animationLast;
            entry.TrackTime += step;
            entry.animationLast = entry.TrackTime;
            float duration = entry.Animation.Duration;
            bool complete = entry.Loop
                ? duration == 0f || (last < 0f ? 0f : last) % duration > entry.TrackTime % duration || step >= duration
                : entry.TrackTime >= duration && last < duration;
            if (complete)
            {
                entry.OnComplete();
                return _tracks[entry.TrackIndex] == entry;
            }
            return true;
        }
    }
}
