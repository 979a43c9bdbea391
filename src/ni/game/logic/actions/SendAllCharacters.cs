/*
 * Sends every entity with the character role toward the first entity with the target role,
 * staggering their starts. Each send adds path following, orientation and a brain running the
 * path-following tree, and sets the speed and the movement sequence. UnitsManager then takes over
 * the move. Characters still busy with a working process are skipped.
 */
using App;
using Audio;
using Editor;
using EditorEvents;
using ni.ai.b3;
using ni.ai.b3.nodes;
using ni.animation.mesh;
using ni.game.based;
using ni.game.logic.features;
using ni.game.units;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using Tweening;

namespace ni.game.logic.actions
{
    public class SendAllCharacters : ActionBase
    {
        private Str myCharacterRole;
        private Str myCharacterSequence;
        private Str myTargetRole;
        private bool isSpeedChanged;
        /// <summary>
        /// Default speed, used when the JSON has no "speed".
        /// </summary>
        private float mySpeed = 0.045f;

        public override ActionBase createInstance()
        {
            return new SendAllCharacters();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);
            myCharacterRole = actionJson.getStr("characterRole");
            myCharacterSequence = actionJson.getStr("characterSequence");
            myTargetRole = actionJson.getStr("targetRole");
            // _getFloat writes mySpeed through out and returns a flag, which is kept in
            // isSpeedChanged.
            isSpeedChanged = actionJson._getFloat("speed", out mySpeed, 0.045f);
        }

        public override void process(FeatureBase feature, ForwardingEntity entity, ActionCallback complete)
        {
            base.process(feature, entity, complete);
            if (checkAllConditions(entity))
            {
                var targets = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myTargetRole);
                // Both the target list and the character list must be non-empty; otherwise the
                // action ends without sending anyone.
                if (targets == null || targets.Count == 0)
                {
                    complete.Invoke();
                    return;
                }

                var characters = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(myCharacterRole);
                if (characters == null || characters.Count == 0)
                {
                    complete.Invoke();
                    return;
                }

                for (int i = 0; i < characters.Count; i++)
                {
                    // The copy gives each delegate its own index; otherwise all closures would
                    // share the one loop variable and see its final value.
                    var localC = i;
                    // Delays grow by 150 per character, so indexes 0, 1 and 2 start at 0, 150 and
                    // 300. complete is invoked below, before these jobs run.
                    GameContext.gameplayProcessor.Schedule(150 * i, delegate
                    {
                        sendCharacter(characters[localC], targets[0]);
                    }, "SendWorker");
                }
            }

            complete.Invoke();
        }

        private void sendCharacter(ForwardingEntity character, Entity target)
        {
            var blackboard = character.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            // A character counts as free when workingProcess is unset or equals
            // workerActionsComplete. Any other value means it is mid-work and is left alone.
            if (blackboard.myBlackboard.get(SystemStrings.str_workingProcess) != null
                && blackboard.myBlackboard.get(SystemStrings.str_workingProcess) !=
                DoWorkerActions.str_workerActionsComplete)
            {
                return;
            }

            character.WithComponent(GameContext.entityEngine.getComponentKey<PathFollowerComponent>());
            character.WithComponent(GameContext.entityEngine.getComponentKey<OrientationComponent>());
            character.WithComponent(GameContext.entityEngine.getComponentKey<BrainComponent>());
            // The speed comes from a lambda that reads mySpeed each time it is called.
            character.GetComponent<ValueProviderComponent>(GameContext.entityEngine.getComponentKey<ValueProviderComponent>()).getValue = () => { return mySpeed; };
            var subBrain = character.GetComponent<BrainComponent>(BrainComponent.index);
            // A new Blackboard replaces any previous brain, so the character starts the
            // path-following tree fresh.
            subBrain.myBrain = new Blackboard(character);
            subBrain.myBrain.setRootTask(AIEngine.getBTree(SystemStrings.str_pathFollowing));

            var animationComponent = character.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            var mesh = animationComponent.Animator();
            // Without a configured sequence, the character plays run0.
            if (Str.isNullOrEmpty(myCharacterSequence))
            {
                mesh.setSequence(SystemStrings.str_run0,
                    SequenceSwitchType.Normal);
            }
            else
            {
                mesh.setSequence(myCharacterSequence, SequenceSwitchType.Normal);
            }

            UnitsManager.sendCharacterToFollowTarget(character, target);
        }
    }
}
