/*
 * Spends the cost only when the entity passes the action's conditions; complete is called either
 * way, at once, so the action chain goes on.
 */
using Audio;
using EditorEvents;
using ni.game.logic.features;

namespace ni.game.logic.actions
{
    /// <summary>Takes the feature's cost from the player's resources.</summary>
    public class SpendCostAction : ActionBase
    {
        public override ActionBase createInstance()
        {
            return new SpendCostAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                feature.spendCost();
            }
            complete();
        }
    }
}
