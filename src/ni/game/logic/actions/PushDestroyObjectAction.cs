/*
 * Releases an entity made by PopCreateObjectAction. When conditions pass, it unbinds the entity
 * from its game object descriptor and clears its name. It then pushes the mesh animator back into
 * the pool under the animator's own name, so a later pop can reuse it.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.based;
using ni.utils;

namespace ni.game.logic.actions
{
    public class PushDestroyObjectAction : ActionBase
    {
        public override ActionBase createInstance()
        {
            return new PushDestroyObjectAction();
        }

        public override void process(ni.game.logic.features.FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (!EntityUtils.isEntityValid(entity))
            {
                complete.Invoke();
                return;
            }

            if (checkAllConditions(entity))
            {
                var descriptor = entity.GetComponent<EntityBindings>(EntityBindings.index);
                // The descriptor binding is optional; entities that were never bound skip the
                // unbind.
                if (descriptor != null && descriptor.myGameObjectDescriptor != null)
                {
                    descriptor.myGameObjectDescriptor.unbind(entity);
                }

                var po = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                entity.GetComponentByType(typeof(BlackboardComponent));
                entity.GetComponentByType(typeof(EntityBindings));
                entity.GetComponent<NameComponent>(NameComponent.index).removeName();
                MeshAnimatorPool.pushMeshAnimator(po.Animator().getName(), po.Animator());
            }
            // Also reached when conditions fail, so the action chain continues either way.
            complete();
        }
    }
}
