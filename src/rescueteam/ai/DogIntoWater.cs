/*
 * Behaviour-tree node that sends the worker straight to the entity of its current work request. It
 * resets the worker's path follower, gives it one checkpoint at the target's dot position with z
 * taken from the target's layer, and on arrival hands over to the shared at-place handling. It
 * returns Success at once; the movement happens later in the path follower.
 */
using Editor;
using EditorEvents;
using ni.ai.b3;
using ni.game.logic.workqueue;
using UnityEngine;

namespace rescueteam.ai
{
    /// <summary>The dog is at the water's edge (swimA): it swims straight to the one it rescues.</summary>
    public class DogIntoWater : Node
    {
        public DogIntoWater()
            : base("DogIntoWater")
        {
        }

        public override NodeResult doJob(ForwardingEntity worker, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            var target = worker.GetComponent<WorkerState>(WorkerState.index).myWorkRequest.myEntity;
            Vector3 position = DotComponent.GetDotPosition(target, null);
            position.z = target.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();
            var pathFollowerComponent = worker.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            // Reset comes first so that earlier checkpoints are dropped and the target is the only
            // waypoint.
            pathFollowerComponent.Reset();
            pathFollowerComponent.isFollowing = true;
            pathFollowerComponent.myCheckpoints.Add(position);
            pathFollowerComponent.myAtPlace = () => WorkerBaseFeature.atPlace(worker, pathFollowerComponent, target);
            return NodeResult.Success;
        }
    }
}
