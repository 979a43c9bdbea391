/*
 * Picks one of its loaded sub-actions at random each time it runs and delegates to it.
 */
using Audio;
using Collections;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.math;

namespace ni.game.logic.actions
{
    public class RandomAction : ActionBase
    {
        private ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);

        public override ActionBase createInstance()
        {
            return new RandomAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            var actions = actionJson.getArray("actions");
            if (actions != null)
            {
                for (var i = 0; i < actions.size(); i++)
                {
                    var arr = actions.getItem(i);
                    // Each array item is built into an action by ActionFabric, in array order.
                    myActions.add(ActionFabric.loadFromJson(arr));
                }
            }
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                var chosenVariantNumber = NIMathUtils.randomNormal(0, myActions.size());
                // The chosen sub-action receives the original complete callback and is responsible
                // for invoking it. Returning here keeps complete from being called a second time.
                myActions.get(chosenVariantNumber).process(feature, entity, complete);
                return;
            }

            complete.Invoke();
        }
    }
}
