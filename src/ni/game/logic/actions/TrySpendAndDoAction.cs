/*
 * Holds nested actions loaded from the "actions" key and runs them only when the conditions pass
 * and the feature reports it can do actions and spend.
 */
using Audio;
using Collections;
using EditorEvents;
using ni.game.logic.features;
using ni.serialization;

namespace ni.game.logic.actions
{
    /// <summary>When the player can pay the feature's cost: pays it and does the "actions".</summary>
    public class TrySpendAndDoAction : ActionBase
    {
        private readonly ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);

        public override ActionBase createInstance()
        {
            return new TrySpendAndDoAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            loadActionsFromJson(actionJson, "actions", myActions);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity) && feature.canDoActionsAndSpend())
            {
                // The nested run takes over complete, and the early return keeps it from being
                // called twice; otherwise complete comes at once.
                processAllActions(feature, myActions, entity, complete);
                return;
            }
            complete();
        }
    }
}
