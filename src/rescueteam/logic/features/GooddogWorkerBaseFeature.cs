/*
 * Worker-base feature whose work request can send a dog worker to a pair of swim entities tied to
 * a code word, plus a feature that never passes a null completion callback on. When the request
 * carries a code word and both swim entities exist, the worker gets a new path to the first one, a
 * dog behavior tree, a run animation and its work state. Otherwise the base class handles the
 * request.
 */
using System.Collections.Generic;
using ni.utils.str;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.game.spots;
using ni.animation.mesh;
using UnityEngine;
using App;
using Audio;
using Editor;
using EditorEvents;
using Tweening;

namespace rescueteam.logic.features {
    public class GooddogWorkerBaseFeature : WorkerBaseFeature {
        /// <summary>
        /// Returns true once the worker is dispatched; the path argument is replaced by a fresh
        /// path to swimA.
        /// </summary>
        public override bool processWorkRequest(AddEntityToQueueEvent evt, List<ni.algo.graph.Node<SpotNode>> path, ForwardingEntity worker) {
            if (Str.isNullOrEmpty(evt.myCodeWord)) {
                return base.processWorkRequest(evt, path, worker);
            }
            BlackboardComponent blackboard = worker.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            ForwardingEntity swimA = null;
            ForwardingEntity swimB = null;
            // Role names are the swim role strings with the code word appended; only the first
            // entity found for each role is used.
            Str swimARole = Str.create(RescueTeamStrings.str_swimARole.String + evt.myCodeWord);
            Str swimBRole = Str.create(RescueTeamStrings.str_swimBRole.String + evt.myCodeWord);
            List<ForwardingEntity> candidates = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(swimARole);
            for (int i = 0; i < candidates.Count; i++) {
                swimA = candidates[i];
                break;
            }
            candidates = GameContext.gameObjectDescriptorManager.getEntitiesWithRole(swimBRole);
            for (int i = 0; i < candidates.Count; i++) {
                swimB = candidates[i];
                break;
            }
            // Without both swim entities, the request falls back to the default handling.
            if (swimA == null || swimB == null) {
                return base.processWorkRequest(evt, path, worker);
            }
            // Both entities go on the worker's blackboard under the plain swim role keys, without
            // the code word.
            blackboard.myBlackboard.set(RescueTeamStrings.str_swimARole, swimA);
            blackboard.myBlackboard.set(RescueTeamStrings.str_swimBRole, swimB);
            path = WorkerBaseFeature.findPath(worker, swimA, (Str)null, true);
            BrainComponent brain = worker.GetComponent<BrainComponent>(BrainComponent.index);
            brain.myBrain.setRootTask(ni.ai.b3.AIEngine.getBTree(RescueTeamStrings.str_dogRunToWork));
            MeshAnimator animator = worker.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index).Animator();
            EntityBindings bindings = worker.GetComponent<EntityBindings>(EntityBindings.index);
            Str workerRole = bindings.myGameObjectDescriptor.getRole();
            // Actor data for the worker's role may name a run sequence; if it is empty, run0 is
            // used.
            if (Str.isNullOrEmpty(evt.getActorData(workerRole).myActorRunSequence)) {
                animator.setSequence(SystemStrings.str_run0);
            } else {
                animator.setSequence(evt.getActorData(workerRole).myActorRunSequence);
            }
            PathFollowerComponent pathFollowerComponent0 = worker.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
            pathFollowerComponent0.Reset();
            pathFollowerComponent0.isFollowing = true;
            animator.setActive(true);
            // Arrival is judged against the request's target entity, not against swimA.
            pathFollowerComponent0.myAtPlace = () => {
                return atPlace(worker, pathFollowerComponent0, evt.myEntity);
            };
            // A spot-ignoring worker gets one checkpoint at the target's dot position, with the
            // target's layer as z. Other workers walk the spots of the path to swimA, and
            // FinishSpot ends up as the last non-terminator spot.
            if (bindings.myGameObjectDescriptor != null && bindings.myGameObjectDescriptor.isIgnoreSpots()) {
                Vector3 targetPosition = DotComponent.GetDotPosition((Entity)evt.myEntity, null);
                targetPosition.z = evt.myEntity.GetComponent<ObjectTransform>(ObjectTransform.index).GetLayer();
                pathFollowerComponent0.myCheckpoints.Add(targetPosition);
            } else {
                for (int j = 0; j < path.Count; j++) {
                    var node = path[j];
                    SpotNode spot = node.getValue();
                    Vector2 spotPosition = (Vector2)spot.Position;
                    pathFollowerComponent0.myCheckpoints.Add(new Vector3(spotPosition.x, spotPosition.y, (float)spot.myLayer));
                    if (!spot.isTerminator()) {
                        pathFollowerComponent0.FinishSpot = spot;
                    }
                }
            }
            // The work state records the request, this feature and the target's bindings, and
            // clears any earlier cancel flag.
            WorkerState workerState = worker.GetComponent<WorkerState>(WorkerState.index);
            workerState.myWorkRequest = evt;
            workerState.myWorkerBaseFeature = this;
            workerState.myIsCancelled = false;
            workerState.myGameObjectDescriptorComponent = evt.myEntity.GetComponent<EntityBindings>(EntityBindings.index);
            brain.myBrain.setBoolVar(SystemStrings.str_IsRunningToWork, true);
            GameContext.eventRouter.fireEvent<WorkerRunningToEntity>(new WorkerRunningToEntity(worker, workerRole, evt.myEntity));
            return true;
        }
    }

    /// <summary>
    /// Feature that swaps a null completion callback for an empty one before running its actions,
    /// so that base.doActions always receives a callback.
    /// </summary>
    public class WorkCompletedFeature : FeatureBase {
        public override void doActions(ForwardingEntity entity, ActionCallback completed=null) {
            if (completed == null) {
                completed = ()=>{};
            }
            base.doActions(entity, completed);
        }
    }
}
