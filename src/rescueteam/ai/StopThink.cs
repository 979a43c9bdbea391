/*
 * A behaviour tree node that empties the blackboard's call stack and always reports Running.
 */
using EditorEvents;
using ni.ai.b3;

namespace rescueteam.ai
{
    public class StopThink: Node
    {
        public StopThink()
            :base("StopThink")
        {
            
        }
        
        public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            blackboard.clearCallStack();
            return NodeResult.Running;
        }
    }
}
