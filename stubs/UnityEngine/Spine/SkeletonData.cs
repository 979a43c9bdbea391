// Stands in for Spine's Spine.SkeletonData: a skeleton's definition, as the JSON text it was read from.
namespace Spine
{
    public class SkeletonData
    {
        internal SkeletonData(string json) { this.json = json; }

        internal string json { get; }
    }
}
