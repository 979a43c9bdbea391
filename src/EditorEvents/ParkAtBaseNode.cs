/*
 * Parks the entity at its base through UnitWorkQueue, and always reports Success.
 */
using ni.ai.b3;
using ni.game.logic.workqueue;

namespace EditorEvents
{
	public class ParkAtBaseNode : Node
	{
		public ParkAtBaseNode() : base("ParkAtBaseNode")
		{
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			UnitWorkQueue.parkWorkerAtBase(aEntity);
			return NodeResult.Success;
		}
	}
}
