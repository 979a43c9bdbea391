// Stands in for Spine's Spine.Unity.SkeletonAnimation: a skeleton on a GameObject with its animation state (nothing is animated or drawn).
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Derives straight from MonoBehaviour, whereas Spine's derives from SkeletonRenderer.
    /// Initialize builds an empty Skeleton and AnimationState that take nothing from the skeleton
    /// data.
    /// </summary>
    [RequireComponent(typeof(MeshFilter)), RequireComponent(typeof(MeshRenderer))]
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public Skeleton Skeleton { get; private set; }
        public AnimationState AnimationState { get; private set; }

        public static SkeletonAnimation NewSkeletonAnimationGameObject(SkeletonDataAsset skeletonDataAsset)
        {
            var animation = new GameObject("New Spine GameObject").AddComponent<SkeletonAnimation>();
            animation.skeletonDataAsset = skeletonDataAsset;
            animation.Initialize(false);
            return animation;
        }

        public void Initialize(bool overwrite)
        {
            if (Skeleton != null && !overwrite)
                return;
            skeletonDataAsset.GetSkeletonData(false);
            Skeleton = new Skeleton();
            AnimationState = new AnimationState();
        }
    }
}
