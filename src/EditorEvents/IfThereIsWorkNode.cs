/*
 * Succeeds when the entity has EntityBindings and the work queue reports work waiting for its
 * role.
 */
using Editor;
using ni.ai.b3;
using ni.game.logic.workqueue;

namespace EditorEvents
{
	public class IfThereIsWorkNode : Node
	{
		public IfThereIsWorkNode() : base("IfThereIsWork")
		{
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			var baseObjectComponent = aEntity.GetComponent<EntityBindings>(EntityBindings.index);
			// An entity without bindings counts as having no work.
			if (baseObjectComponent != null && UnitWorkQueue.isThereWork(baseObjectComponent.myGameObjectDescriptor.getRole()))
			{
				return NodeResult.Success;
			}
			return NodeResult.Failure;
		}
	}
}
