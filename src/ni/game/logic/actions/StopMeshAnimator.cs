/*
 * One class serves two action names: loadFromJson sets the mode from the "action" key, and process
 * applies it to the entity's AnimationComponent when the entity is valid and passes the
 * conditions.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.animation.mesh;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;

namespace ni.game.logic.actions
{
    /// <summary>"stopMeshAnimator" stops the entity's animation at the end of its sequence; "startMeshAnimator" plays it again.</summary>
    public class StopMeshAnimator : ActionBase
    {
        private bool myIsStop;

        public override ActionBase createInstance()
        {
            return new StopMeshAnimator();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            // Any action name other than stopMeshAnimator, such as startMeshAnimator, sets play
            // mode.
            myIsStop = actionJson.getStr("action") == SystemStrings.str_stopMeshAnimator;
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            // Validity is tested before the conditions, so an invalid entity never reaches them;
            // complete runs in every case.
            if (EntityUtils.isEntityValid(entity) && checkAllConditions(entity))
            {
                AnimationComponent animationComponent = entity.GetComponent<AnimationComponent>(AnimationComponent.index);
                if (myIsStop)
                {
                    animationComponent.Stop(null, SequenceSwitchType.Normal);
                }
                else
                {
                    animationComponent.StartPlaying();
                }
            }
            complete();
        }
    }
}
