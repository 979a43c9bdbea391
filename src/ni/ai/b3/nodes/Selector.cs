/*
 * Keeps the index of the child it waits on in its blackboard stack entry, so a Running child is
 * resumed next tick; the index goes back to 0 on success or failure.
 */
using EditorEvents;

namespace ni.ai.b3.nodes
{
    /// <summary>Runs its children in turn until one succeeds; fails when all fail, waits on a running one.</summary>
    public class Selector : Node
    {
        private readonly Node[] myChildren;

        public Selector(string name, params Node[] children) : base(name)
        {
            myChildren = children;
        }

        public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            Blackboard.StackEntry be = blackboard.getCurrentNode();
            // With children A, B and C, if A failed and B returned Running, the next tick starts
            // at B without running A again.
            for (int i = be.myInt; i < myChildren.Length; i++)
            {
                NodeResult r = blackboard.doChild(myChildren[i]);
                if (r == NodeResult.Running)
                {
                    be.myInt = i;
                    return r;
                }
                if (r == NodeResult.Success)
                {
                    be.myInt = 0;
                    return r;
                }
            }
            be.myInt = 0;
            return NodeResult.Failure;
        }
    }
}
