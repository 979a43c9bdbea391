/*
 * Switches both the worker and the entity of its current work request to the configured sequence,
 * forcing the switch. A swimmer with no animation component, or whose animator lacks that
 * sequence, is left as it is. Nothing happens without a work request or when conditions fail, and
 * complete is called right away in every case.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.serialization;
using ni.utils.str;

namespace rescueteam.logic.actions
{
    /// <summary>
    ///     The good dog has reached the one it rescues in the water: both swim (the "sequence", "swim" by
    ///     default) on their way back to the shore.
    /// </summary>
    public class GooddogSwimWorkAction : ActionBase
    {
        private Str mySequence;

        public override ActionBase createInstance()
        {
            return new GooddogSwimWorkAction();
        }

        public override void loadFromJson(JsonSerializer json)
        {
            base.loadFromJson(json);
            mySequence = json.getStr("sequence", RescueTeamStrings.str_swim);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            WorkerState workerState = entity.GetComponent<WorkerState>(WorkerState.index);
            // Both the state and its request are checked, since the second swimmer comes from the
            // request.
            if (workerState != null && workerState.myWorkRequest != null && checkAllConditions(entity))
            {
                swim(entity);
                swim(workerState.myWorkRequest.myEntity);
            }
            complete();
        }

        private void swim(ForwardingEntity swimmer)
        {
            MeshAnimationComponent animation = swimmer.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            // The sequence is looked up first, so a name the animator lacks is never set.
            if (animation != null && animation.Animator().getSequence(mySequence) != null)
            {
                animation.Animator().setSequence(mySequence, SequenceSwitchType.Force);
            }
        }
    }
}
