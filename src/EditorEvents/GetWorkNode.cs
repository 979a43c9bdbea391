/*
 * Behavior tree node that tries to hand a worker a new job from UnitWorkQueue for its role. It
 * fails when the current request ended with the role's bag result and was not cancelled, when a
 * helicopter is not parked at a base, when another worker of the same role asked within 0.25
 * seconds, or when the queue does not accept the worker.
 */
using Tweening;
using Collections;
using Editor;
using ni.ai.b3;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.utils.str;

namespace EditorEvents
{
	public class GetWorkNode : Node
	{
		/// <summary>
		/// Last request time for each role, shared by all entities and all node instances.
		/// </summary>
		static readonly KeyValueMap<Str, float> myLastWorker = new KeyValueMap<Str, float>();
		
		public GetWorkNode() : base("GetWork")
		{
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			var workerBaseFeature = aEntity.GetComponent<WorkerState>(WorkerState.index);
			var workRole = aEntity.GetComponent<EntityBindings>(EntityBindings.index).myGameObjectDescriptor.getRole();

			if (workerBaseFeature.myWorkRequest != null &&
			    !workerBaseFeature.myIsCancelled &&
			    workerBaseFeature.myWorkRequest
				    .getActorData(workRole).myResult == SystemStrings.str_bagResult)
				return NodeResult.Failure;
			var role = aEntity.GetComponent<EntityBindings>(EntityBindings.index).myGameObjectDescriptor.getRole();

			if (role.String == "helicopter" && 
			    !UnitWorkQueue.getWorkersAtBaseSet(role).Contains(aEntity))
				return NodeResult.Failure;

			var time = GameTime.RealtimeSinceStartupForGameplay();
			var lastWorkerTime = myLastWorker.get(role);
			// For example, a request at 10.1 after one at 10.0 gives 0.1 < 0.25 and fails. The
			// time is recorded before acceptWork, so a failed attempt still throttles the role.
			if (time - lastWorkerTime < 0.25f)
				return NodeResult.Failure;
			myLastWorker.set(role, time);
			// The worker is released from any earlier job before it asks for a new one.
			UnitWorkQueue.freeWorker(role, aEntity);
			if (UnitWorkQueue.acceptWork(role, aEntity))
			{
				return NodeResult.Success;
			}

			return NodeResult.Failure;
		}
	}
}
