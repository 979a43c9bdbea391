/*
 * Succeeds once the entity's path follower is no longer following a path; SetFollowFlagNode sets
 * that flag.
 */
using Editor;
using ni.ai.b3;

namespace EditorEvents
{
	public class IfAtPlaceNode : Node
	{
		public IfAtPlaceNode() : base("IfAtPlace")
		{
		}

		public override NodeResult doJob(ForwardingEntity aEntity, Blackboard aBoard, NodeResult aDefaultResult = NodeResult.Running)
		{
			var unitFollow = aEntity.GetComponent<PathFollowerComponent>(PathFollowerComponent.index);
			if (!unitFollow.isFollowing)
			{
				return NodeResult.Success;
			}
			return NodeResult.Failure;
		}
	}
}
