/*
 * Behaviour tree leaf that succeeds on every tick without touching the entity or the blackboard.
 */
using EditorEvents;

namespace ni.ai.b3.nodes
{
    /// <summary>A brain that does nothing.</summary>
    public class EmptyNode : Node
    {
        public EmptyNode() : base("EmptyNode")
        {
        }

        public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            return NodeResult.Success;
        }
    }
}
