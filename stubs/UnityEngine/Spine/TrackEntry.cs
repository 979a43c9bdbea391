// Stands in for Spine's Spine.TrackEntry: an animation set on a track.
namespace Spine
{
    public class TrackEntry
    {
        internal TrackEntry(string animationName, bool loop) { this.animationName = animationName; Loop = loop; }

        public string animationName { get; }
        public bool Loop { get; set; }
    }
}
