using Collections;
using ni.animation;
using ni.animation.mesh;
using ni.utils.str;

namespace ni.game.based
{
    /// <summary>Animators put aside by name when their object goes, given again to the next object asking for one of that name.</summary>
    public static class MeshAnimatorPool
    {
        private static readonly KeyValueMap<Str, ActionList<MeshAnimator>> myPool = new KeyValueMap<Str, ActionList<MeshAnimator>>();

        /// <summary>An animator of that name: one put aside and still alive (not destroyed with its level), shown again, or a new one.</summary>
        public static MeshAnimator popMeshAnimator(Str name, bool gameplayTime)
        {
            ActionList<MeshAnimator> animators = myPool.get(name);
            while (animators != null && !animators.isEmpty())
            {
                MeshAnimator animator = animators.removeAt(animators.size() - 1);
                if (animator.isAlive())
                {
                    animator.setActive(true);
                    return animator;
                }
            }
            return AnimatorRegistry.createFromResource<MeshAnimator>(name, gameplayTime);
        }

        /// <summary>Hides the animator and keeps it for the next object of that name.</summary>
        public static void pushMeshAnimator(Str name, MeshAnimator animator)
        {
            animator.setActive(false);
            ActionList<MeshAnimator> animators = myPool.get(name);
            if (animators == null)
            {
                animators = new ActionList<MeshAnimator>(4);
                myPool.set(name, animators);
            }
            animators.add(animator);
        }
    }
}
