/*
 * Sends the worker back to its base entity, at the point named by the base feature, and always
 * reports Success.
 */
using ni.ai.b3;
using ni.game.units;
using ni.utils.str;
using Editor;

namespace EditorEvents
{
	public class ReturnToBaseNode : Node
	{
		public ReturnToBaseNode() : base("ReturnToBaseNode")
		{
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			var workerBaseFeature = aEntity.GetComponent<WorkerState>(WorkerState.index);
			// Workers without a known base are not moved, but the node still succeeds, so the tree
			// moves on.
			if (workerBaseFeature != null && workerBaseFeature.myWorkerBaseFeature != null)
			{
				UnitsManager.sendCharacterToBase(aEntity,
					workerBaseFeature.myWorkerBaseFeature.myWorkerBaseEntity,
					Str.create(workerBaseFeature.myWorkerBaseFeature.myDot));
			}
			return NodeResult.Success;
		}
	}
}
