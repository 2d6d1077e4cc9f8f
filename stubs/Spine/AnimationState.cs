// Stands in for the Spine runtime's AnimationState and TrackEntry (the 2.x event API the game uses: Complete, End and
// the fork's TimeTo). Nothing is drawn: tracks only keep time, so a non-looping animation ends once its duration
// (0 unless the data asset names one) has passed, firing Complete and then End; an animation queued behind it starts then.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public delegate void TimeToDelegate(AnimationState state, int trackIndex, float time);

        public event StartEndDelegate End;

        public event CompleteDelegate Complete;

        // Raised every update with the track's time, so a handler can act on a given moment of the animation.
        public event TimeToDelegate TimeTo;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        // Looks up an animation's duration in seconds; set by the owning SkeletonAnimation.
        internal Func<string, float> durationOf;

        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(animationName, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        // A delay of 0 or less counts from the end of the last queued animation on the track.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(animationName, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            last.next = entry;
            entry.delay = delay <= 0f ? Math.Max(0f, last.EndTime + delay) : delay;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
            {
                return;
            }
            tracks[trackIndex] = null;
            if (End != null)
            {
                End(this, trackIndex);
            }
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                float step = current != null ? delta : 0f;
                if (current == null || step <= 0f)
                {
                    // A frozen track (time scale 0) holds its animation where it is.
                    continue;
                }
                float lastTime = current.time;
                current.time += step;
                if (TimeTo != null)
                {
                    TimeTo(this, i, current.time);
                }
                if (tracks[i] != current)
                {
                    continue;
                }
                float end = current.EndTime;
                bool completed = current.loop
                    ? end > 0f && (int)(current.time / end) > (int)(lastTime / end)
                    : !current.completed && current.time >= end;
                if (completed)
                {
                    current.completed = true;
                    current.loopCount++;
                    if (Complete != null)
                    {
                        Complete(this, i, current.loopCount);
                    }
                    if (tracks[i] != current)
                    {
                        continue;
                    }
                }
                if (current.next != null)
                {
                    if (current.time >= current.next.delay)
                    {
                        TrackEntry next = current.next;
                        current.next = null;
                        SetCurrent(i, next);
                    }
                }
                else if (!current.loop && current.time >= end)
                {
                    ClearTrack(i);
                }
            }
        }

        TrackEntry NewEntry(string animationName, bool loop)
        {
            float duration = durationOf != null ? durationOf(animationName) : 0f;
            return new TrackEntry(animationName, loop, duration);
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex)
            {
                tracks.Add(null);
            }
            if (tracks[trackIndex] != null)
            {
                ClearTrack(trackIndex);
            }
            tracks[trackIndex] = entry;
        }
    }

    public class TrackEntry
    {
        internal readonly string animationName;
        internal readonly bool loop;
        internal TrackEntry next;
        internal float delay;
        internal int loopCount;
        internal bool completed;

        // The track time in seconds (the runtime exposes it both ways).
        public float time;

        internal TrackEntry(string animationName, bool loop, float duration)
        {
            this.animationName = animationName;
            this.loop = loop;
            EndTime = duration;
        }

        public float EndTime { get; set; }

        public float Time
        {
            get { return time; }
            set { time = value; }
        }
    }
}
