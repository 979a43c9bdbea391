using Audio;
using EditorEvents;
using ni.game.logic.features;

namespace ni.game.logic.actions
{
    /// <summary>Writes the action's "blackboard" values ("key=value;..."; "this" for the entity) to the entity's blackboard.</summary>
    public class WriteBlackboardAction : ActionBase
    {
        public override ActionBase createInstance()
        {
            return new WriteBlackboardAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                addBlackboardValue(entity, entity, myBlackboard, false);
            }
            complete();
        }
    }
}
