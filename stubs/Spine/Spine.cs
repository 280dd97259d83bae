// Stand-in for the Spine skeleton animation runtime, which can't be had here. No art is loaded:
// each animation plays for a fixed length (one second at timeScale 1); a one-shot animation raises
// Complete when it ends, then what AddAnimation queued on its track plays.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    public float timeScale = 1f;
    public Spine.Skeleton skeleton = new Spine.Skeleton();
    public Spine.AnimationState state = new Spine.AnimationState();

    /// <summary>Starts the animation state afresh.</summary>
    public void Reset()
    {
        state = new Spine.AnimationState();
    }

    protected void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}

namespace Spine
{
    public class Skeleton
    {
        public bool flipX;

        /// <summary>
        /// Empty in this stub, so the bones stay as they are; in the Spine runtime this returns
        /// every bone to the skeleton's setup pose.
        /// </summary>
        public void SetBonesToSetupPose()
        {
        }
    }

    public class TrackEntry
    {
        public readonly string Name;
        public readonly bool Loop;
        internal float Time;
        internal bool Ended;

        public event AnimationState.CompleteDelegate Complete;

        internal TrackEntry(string name, bool loop)
        {
            Name = name;
            Loop = loop;
        }

        internal void OnComplete(AnimationState state, int trackIndex)
        {
            if (Complete != null)
                Complete(state, trackIndex, 1);
        }
    }

    public class AnimationState
    {
        public const float Length = 1f;

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        private readonly Dictionary<int, TrackEntry> _current = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, Queue<TrackEntry>> _queued = new Dictionary<int, Queue<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(animationName, loop);
            _current[trackIndex] = entry;
            Queued(trackIndex).Clear();
            return entry;
        }

        /// <summary>Plays after what the track plays now, or at once on an empty track.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            if (GetCurrent(trackIndex) == null)
                return SetAnimation(trackIndex, animationName, loop);
            // The delay argument is ignored: a queued entry starts as soon as the current one
            // completes, where Spine waits for the delay.
            var entry = new TrackEntry(animationName, loop);
            Queued(trackIndex).Enqueue(entry);
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return _current.TryGetValue(trackIndex, out entry) ? entry : null;
        }

        public void Update(float delta)
        {
            foreach (var track in _current.Keys.ToList())
            {
                var entry = _current[track];
                entry.Time += delta;
                // A looping entry never raises Complete here; Spine raises it each time a loop
                // ends.
                if (entry.Loop || entry.Ended || entry.Time < Length)
                    continue;
                entry.Ended = true;
                entry.OnComplete(this, track);
                if (Complete != null)
                    Complete(this, track, 1);
                if (Queued(track).Count > 0)
                    _current[track] = _queued[track].Dequeue();
            }
        }

        private Queue<TrackEntry> Queued(int trackIndex)
        {
            if (!_queued.ContainsKey(trackIndex))
                _queued[trackIndex] = new Queue<TrackEntry>();
            return _queued[trackIndex];
        }
    }
}
