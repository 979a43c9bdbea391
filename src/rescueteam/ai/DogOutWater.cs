/*
 * A behaviour tree node run when the rescue dog reaches shore with the entity it carried. It stops
 * both animators, places the dog and its target on either side of the swim point stored in the
 * dog's blackboard, and restarts the dog's idle. A target named angrywaterbug is destroyed and
 * counted. Any other target plays an idle sequence whose end hook restores its speed, gives it a
 * fresh path-following brain toward the first rescue base and registers counter increments to run
 * on arrival. The node returns Success.
 */
using Audio;
using Editor;
using EditorEvents;
using ni.ai.b3;
using ni.animation.mesh;
using ni.game.logic;
using ni.game.units;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;
using Tweening;

namespace rescueteam.ai
{
    public class DogOutWater: Node
    {
        /// <summary>
        /// The horizontal gap from the swim point: for a point at (5, 1), the dog lands at (4.8, 1)
        /// and the target at (5.2, 1).
        /// </summary>
        public static readonly float xoffset = 0.2f;
        public static readonly Str str_idleSequenceDog = Str.create("idle0");
        public static readonly Str str_idleSequenceHuman = Str.create("idle5");
        public static readonly Str str_angrywaterbug = Str.create("angrywaterbug");
        public static readonly Str str_waterBugDestroyed = Str.create("waterBugDestroyed");
        public static readonly Str str_savedPeople = Str.create("savedPeople");
        public static readonly Str str_waterPeople = Str.create("waterPeople");
        public static readonly Str str_personDogged = Str.create("personDogged");

        public DogOutWater()
            :base("DogOutWater")
        {
        }
        
        public override NodeResult doJob(ForwardingEntity worker, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            var request = worker.GetComponent<WorkerState>(WorkerState.index);
            var target = request.myWorkRequest.myEntity;
            var targetposition = target.GetComponent<ObjectTransform>(ObjectTransform.index);
            // Both animators are stopped before repositioning; the dog's is reactivated only after
            // its sequence is set.
            target.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator().setActive(false);
            var workerPosition = worker.GetComponent<ObjectTransform>(ObjectTransform.index);
            var animator = worker.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
            animator.Animator().setActive(false);
            // The entity stored under the swim A role in the dog's blackboard must be present,
            // because its 2D position is the landing point.
            var destination = ((ForwardingEntity)worker.GetComponent<BlackboardComponent>(BlackboardComponent.index).myBlackboard.get(RescueTeamStrings.str_swimARole)).GetComponent<ObjectTransform>(ObjectTransform.index).GetPosition2D();
            workerPosition.SetPosition(destination.x - xoffset, destination.y);
            // Resets the target's path following, which MoveToShore pointed at the water entrance,
            // before the target is placed.
            target.GetComponent<PathFollowerComponent>(PathFollowerComponent.index).Reset();
            targetposition.SetPosition(destination.x + xoffset, destination.y);
            animator.Animator().setSequence(str_idleSequenceDog, SequenceSwitchType.Force);
            animator.Animator().setActive(true);
            processTargetLanding(target);
            return NodeResult.Success;
        }

        private void processTargetLanding(ForwardingEntity target)
        {
            var nameComponent = target.GetComponent<NameComponent>(NameComponent.index);
            var macHuman = target.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);

            // Water bugs are removed instead of being sent home, and waterBugDestroyed goes up by
            // one.
            if (nameComponent.Name == str_angrywaterbug)
            {
                EntityUtils.destroyGameplayEntity(target, "");
                increaseVariable(str_waterBugDestroyed);
            }
            else
            {
                macHuman.Animator().setSequence(str_idleSequenceHuman, SequenceSwitchType.Force);
                macHuman.Animator().setEndAnimationHook(() =>
                {
                    // Clearing the hook first makes it fire once, before sendHumanHome switches
                    // the sequence.
                    macHuman.Animator().setEndAnimationHook(null);
                    sendHumanHome(target);
                });
                macHuman.Animator().setActive(true);
            }
        }

        private void sendHumanHome(ForwardingEntity entity)
        {
            // Nothing happens when no base list is returned; otherwise the first entry is the
            // destination.
            var bases = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(RescueTeamStrings.str_rescuebase);
            if (bases != null)
            {
                var speedOrigin = entity.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
                var agentPos = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                // Restores the speed function that MoveToShore saved before it swapped in the
                // dog's speed.
                speedOrigin.getValue = (FloatFunc)agentPos.myBlackboard.get(RescueTeamStrings.str_originalSpeed);

                var point = bases[0];
                UnitsManager.sendCharacterToFollowTarget(entity, point, SystemStrings.str_spawn_character, null);
                var brainComponent = entity.GetComponent<BrainComponent>(BrainComponent.index);
                // A new blackboard replaces the old brain, so the pathFollowing tree starts clean.
                brainComponent.myBrain = new Blackboard(entity, null);
                brainComponent.myBrain.setRootTask(AIEngine.getBTree(SystemStrings.str_pathFollowing));
                var answer = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
                var macHuman = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
                // Read back on arrival by the pathFollowing tree's DoActionsFromBlackboard, which
                // stops the animation and raises three counters.
                ActionCallback hook = () =>
                {
                    macHuman.Animator().setActive(false);
                    increaseVariable(str_savedPeople);
                    increaseVariable(str_waterPeople);
                    increaseVariable(str_personDogged);
                };
                answer.myBlackboard.set(SystemStrings.str_actionsAtPlace, hook);
                macHuman.Animator().setSequence(SystemStrings.str_run0, SequenceSwitchType.Normal);
            }
        }

        private void increaseVariable(Str varName)
        {
            // Builds result = current value + an int constant of 1 and commits it to the same
            // logic variable; for example, savedPeople at 3 becomes 4.
            var createAdd = CalcVarExpressionCreator.createAddOperation(
                CalcVarBase.createFromStringValue(SystemStrings.str_result, "0"),
                new VariableExpression(GameContext.logicManager.getVariable(varName)),
                new VariableExpression(new CalcVarInt(varName, 1, 1, "")));

            new CalcVarOperation.Set(GameContext.logicManager.getVariable(varName), createAdd).commit();
        }
    }
}
