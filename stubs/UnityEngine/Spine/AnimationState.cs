// Stands in for Spine's Spine.AnimationState: which animation plays on each track, held (nothing is animated).
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> myTracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            myTracks[trackIndex] = new TrackEntry();

    }
}
