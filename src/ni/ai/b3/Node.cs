using EditorEvents;

namespace ni.ai.b3
{
    /// <summary>
    ///     A behaviour tree node. Its state between ticks lives in the blackboard's stack entry
    ///     (blackboard.getCurrentNode()), so one node may stand in many trees and entities.
    /// </summary>
    public abstract class Node
    {
        private readonly string myName;

        protected Node(string name)
        {
            myName = name;
        }

        public abstract NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running);

        public override string ToString()
        {
            return myName;
        }
    }
}
