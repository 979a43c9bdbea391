// Stands in for Spine's Spine.TrackEntry: an animation set on a track.
namespace Spine
{
    /// <summary>
    /// Empty here, unlike Spine's, which holds the animation and its timing.
    /// </summary>
    public class TrackEntry
    {
    }
}
