/*
 * Removes the target entity's checkmark through EntityUtils.destroyCheckmark, with null as its
 * second argument, when the entity is valid and the conditions pass; complete is always called.
 */
using Audio;
using EditorEvents;
using ni.game.logic.features;
using ni.utils;

namespace ni.game.logic.actions
{
    public class RemoveCheckmarkAction : ActionBase
    {
        public override ActionBase createInstance()
        {
            return new RemoveCheckmarkAction();
        }


        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);

            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            if (checkAllConditions(entity))
            {
                EntityUtils.destroyCheckmark(entity, null);
            }

            complete();
        }
    }
}
