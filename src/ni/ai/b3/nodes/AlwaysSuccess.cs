using EditorEvents;

namespace ni.ai.b3.nodes
{
    /// <summary>Succeeds whether its node succeeds or fails; a running node keeps it running.</summary>
    public class AlwaysSuccess : Node
    {
        private readonly Node myNode;

        public AlwaysSuccess(Node node) : base("AlwaysSuccess")
        {
            myNode = node;
        }

        public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            if (myNode.doJob(entity, blackboard, childResult) == NodeResult.Running)
            {
                return NodeResult.Running;
            }
            return NodeResult.Success;
        }
    }
}
