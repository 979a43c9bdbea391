/*
 * Adds a checkmark to the target entity when it is valid and the action's conditions pass;
 * complete is called on every path, including an invalid entity.
 */
using Audio;
using EditorEvents;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions
{
    public class AddCheckmarkAction : ActionBase
    {
        public override ActionBase createInstance()
        {
            return new AddCheckmarkAction();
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
                EntityUtils.addCheckmark(entity);
            }

            complete();
        }
    }
}
