/*
 * Sets the entity's path-follow flag to the value fixed at construction and always succeeds;
 * IfAtPlaceNode reads the flag.
 */
using Editor;
using ni.ai.b3;

namespace EditorEvents
{
	public class SetFollowFlagNode : Node
	{
		private bool myIsFollowing;
		
		public SetFollowFlagNode(bool aIsFollowing) : base("SetFollowFlag")
		{
			myIsFollowing = aIsFollowing;
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			var workerRig = aEntity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
			workerRig.isFollowing = myIsFollowing;
			return NodeResult.Success;
		}
	}
}
