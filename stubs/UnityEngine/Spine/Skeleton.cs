// Stands in for Spine's Spine.Skeleton: a skeleton instance's pose (no bones are posed here).
namespace Spine
{
    public class Skeleton
    {
        public void SetSlotsToSetupPose() { }
    }
}
