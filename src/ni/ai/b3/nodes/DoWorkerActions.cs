/*
 * Behaviour tree action that keeps its progress across ticks in the entity's BlackboardComponent
 * under the working-process key, not in its stack entry. The first tick looks up the worker's
 * completion actions for its role, starts them and marks them running. Later ticks report Running
 * until the completion callback marks them complete, and then Success.
 */
using Editor;
using EditorEvents;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.workqueue;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
    /// <summary>
    ///     After the work: runs the worker's "workCompletedWorker" actions of the work request, and
    ///     marks the worker's blackboard "workingProcess" complete once they are done.
    /// </summary>
    public class DoWorkerActions : Node
    {
        public static readonly Str str_workerActionsRunning = Str.create("workerActionsRunning");
        public static readonly Str str_workerActionsComplete = Str.create("workerActionsComplete");

        public DoWorkerActions() : base("DoWorkerActions")
        {
        }

        public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            // The state is typed object, so == compares references; any other value, null
            // included, means the actions have not started.
            object state = blackboardComponent.myBlackboard.get(SystemStrings.str_workingProcess);
            if (state == str_workerActionsComplete)
            {
                return NodeResult.Success;
            }
            if (state == str_workerActionsRunning)
            {
                return NodeResult.Running;
            }

            AddEntityToQueueEvent workRequest = entity.GetComponent<WorkerState>(WorkerState.index).myWorkRequest;
            FeatureBase actions = null;
            // With no work request, or one that is not an actor work feature, actions stays null
            // and the node succeeds at once below.
            if (workRequest != null && workRequest.myIsActorWorkFeature)
            {
                Str role = entity.GetComponent<EntityBindings>(EntityBindings.index).myGameObjectDescriptor.getRole();
                actions = workRequest.myActorWorkFeature.getWorkCompletedWorkerFeature(role);
            }

            // Set before doActions so that a callback fired synchronously inside doActions
            // overwrites it with complete, and the check below returns Success in this same tick.
            blackboardComponent.myBlackboard.set(SystemStrings.str_workingProcess, str_workerActionsRunning);
            if (actions == null)
            {
                blackboardComponent.myBlackboard.set(SystemStrings.str_workingProcess, str_workerActionsComplete);
                return NodeResult.Success;
            }

            actions.doActions(entity, () => blackboardComponent.myBlackboard.set(SystemStrings.str_workingProcess, str_workerActionsComplete));
            return blackboardComponent.myBlackboard.get(SystemStrings.str_workingProcess) == str_workerActionsComplete ? NodeResult.Success : NodeResult.Running;
        }
    }
}
