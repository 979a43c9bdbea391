/*
 * Succeeds when the worker has a current request and its actor data for the worker's role holds
 * the result given to the constructor. With no request, it fails.
 */
using Editor;
using ni.ai.b3;
using ni.utils.str;

namespace EditorEvents
{
	public class IsWorkResultNode : Node
	{
		/// <summary>
		/// The result to match, fixed when the tree is built.
		/// </summary>
		private Str myWorkResult;
		
		public IsWorkResultNode(Str aWorkResult) : base("IsWorkResult")
		{
			myWorkResult = aWorkResult;
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			var workerBaseFeature = aEntity.GetComponent<WorkerState>(WorkerState.index);
			var workRole = aEntity.GetComponent<EntityBindings>(EntityBindings.index).myGameObjectDescriptor.getRole();

			if (workerBaseFeature.myWorkRequest != null &&
			    workerBaseFeature.myWorkRequest
				    .getActorData(workRole).myResult == myWorkResult)
				return NodeResult.Success;
			return NodeResult.Failure;
		}
	}
}
