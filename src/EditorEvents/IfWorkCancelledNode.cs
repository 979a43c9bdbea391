/*
 * Succeeds when the worker's current job has been marked cancelled in WorkerState.
 */
using Editor;
using ni.ai.b3;

namespace EditorEvents
{
	public class IfWorkCancelledNode : Node
	{
		public IfWorkCancelledNode() : base("IfWorkCancelled")
		{
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			var workerBaseFeature = aEntity.GetComponent<WorkerState>(WorkerState.index);
			if (workerBaseFeature.myIsCancelled)
			{
				return NodeResult.Success;
			}
			return NodeResult.Failure;
		}
	}
}
