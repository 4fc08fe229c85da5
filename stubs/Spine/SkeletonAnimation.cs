// Stand-in for the Spine runtime (SkeletonAnimation and Spine.AnimationState): tracks keep the name of
// the animation they play and a queue of the next ones; nothing is drawn. The art is blank, so an
// animation lasts no time: a one-shot entry gives way to the queued one on the next frame.
using System.Collections.Generic;
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    // Inspector: the animation that starts on track 0 and whether it loops.
    public string AnimationName;
    public bool loop;

    public Spine.AnimationState state;

    void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        state = new Spine.AnimationState();
        if (!string.IsNullOrEmpty(AnimationName))
        {
            state.SetAnimation(0, AnimationName, loop);
        }
    }

    void Update()
    {
        state.Update(Time.deltaTime);
    }
}

namespace Spine
{
    public class Animation
    {
        public string Name;
    }

    public class TrackEntry
    {
        public Animation Animation;
        public bool Loop;
        public float Delay;
        public float Time;
    }

    public class AnimationState
    {
        Dictionary<int, List<TrackEntry>> m_tracks = new Dictionary<int, List<TrackEntry>>();

        List<TrackEntry> Track(int index)
        {
            List<TrackEntry> t;
            if (!m_tracks.TryGetValue(index, out t))
            {
                t = new List<TrackEntry>();
                m_tracks[index] = t;
            }
            return t;
        }

        // The entry playing on the track, or null.
        public TrackEntry GetCurrent(int trackIndex)
        {
            List<TrackEntry> t = Track(trackIndex);
            return t.Count > 0 ? t[0] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            List<TrackEntry> t = Track(trackIndex);
            t.Clear();
            return Add(t, animationName, loop, 0f);
        }

        // Queued after the current entry; it starts delay seconds after that one's end.
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return Add(Track(trackIndex), animationName, loop, delay);
        }

        TrackEntry Add(List<TrackEntry> t, string animationName, bool loop, float delay)
        {
            TrackEntry e = new TrackEntry();
            e.Animation = new Animation();
            e.Animation.Name = animationName;
            e.Loop = loop;
            e.Delay = delay;
            t.Add(e);
            return e;
        }

        public void Update(float delta)
        {
            foreach (List<TrackEntry> t in m_tracks.Values)
            {
                if (t.Count == 0) continue;
                t[0].Time += delta;
                if (t.Count > 1 && !t[0].Loop && t[0].Time >= t[1].Delay)
                {
                    t.RemoveAt(0);
                }
            }
        }
    }
}
