/*
 * Reads the list of spots stored on the entity's blackboard, removes the entity as a blocker of
 * each, then deletes the key.
 */
using Audio;
using Collections;
using Editor;
using EditorEvents;
using ni.game.logic.features;
using ni.game.spots;
using ni.utils;

namespace ni.game.logic.actions
{
    /// <summary>Frees the spots the entity blocks (those its blackboard "blockedSpot" lists).</summary>
    public class UnblockSpotAction : ActionBase
    {
        public override ActionBase createInstance()
        {
            return new UnblockSpotAction();
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (EntityUtils.isEntityValid(entity) && checkAllConditions(entity))
            {
                BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                // A missing key or a value of another type gives null, and nothing is freed.
                ActionList<SpotNode> spots = blackboardComponent.myBlackboard.get(SystemStrings.str_blockedSpot) as ActionList<SpotNode>;
                if (spots != null)
                {
                    for (int i = 0; i < spots.size(); i++)
                    {
                        spots.get(i).removeBlocker(entity);
                    }
                    // Removing the key makes a second run do nothing, as the lookup then finds no
                    // list.
                    blackboardComponent.myBlackboard.remove(SystemStrings.str_blockedSpot);
                }
            }
            // Called in every case, including an invalid entity or failed conditions.
            complete();
        }
    }
}
