/*
 * A behaviour tree node that starts the dog and the entity in its work request toward the water
 * entrance held under the swim B role. Both path followers are reset and given that single
 * checkpoint, each with its own at-place callback. The entity's speed function is saved in its
 * blackboard and replaced by the dog's, so the two move at the same speed. The node returns
 * Success at once.
 */
using Editor;
using EditorEvents;
using ni.ai.b3;
using ni.game.logic.workqueue;
using UnityEngine;

namespace rescueteam.ai
{
    public class MoveToShore: Node
    {
        public MoveToShore()
            :base("MoveToShore")
        {
        }
        
        public override NodeResult doJob(ForwardingEntity worker, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            var request = worker.GetComponent<WorkerState>(WorkerState.index).myWorkRequest;
            var human = request.myEntity;
            var agent = worker.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            var waterEntrance = (ForwardingEntity) agent.myBlackboard.get(RescueTeamStrings.str_swimBRole);
            var place = waterEntrance.GetComponent<ObjectTransform>(ObjectTransform.index);
            // The entrance's layer becomes the checkpoint's z coordinate.
            var position = new Vector3(place.x, place.y, (float)place.GetLayer());
            var pathFollowerComponent = worker.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            pathFollowerComponent.Reset();
            pathFollowerComponent.isFollowing = true;
            pathFollowerComponent.myCheckpoints.Add(position);
            // A separate local is needed because pathFollowerComponent is reassigned to the
            // entity's component below. The dog's lambda must capture this copy, while the
            // entity's lambda captures the reassigned variable.
            var workerPathFollower = pathFollowerComponent;
            pathFollowerComponent.myAtPlace = () => WorkerBaseFeature.atPlace(worker, workerPathFollower, waterEntrance, false);
            var speedFollower = worker.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
            var speedHuman = human.GetComponent<ValueProviderComponent>(ValueProviderComponent.index);
            var humanAgent = human.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            // Saved for DogOutWater, which restores it when it sends the person home.
            humanAgent.myBlackboard.set(RescueTeamStrings.str_originalSpeed, speedHuman.getValue);
            speedHuman.getValue = speedFollower.getValue;
            pathFollowerComponent = human.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            pathFollowerComponent.Reset();
            pathFollowerComponent.isFollowing = true;
            pathFollowerComponent.myCheckpoints.Add(position);
            pathFollowerComponent.myAtPlace = () => WorkerBaseFeature.atPlace(human, pathFollowerComponent, waterEntrance, false);
            return NodeResult.Success;
        }
    }
}
