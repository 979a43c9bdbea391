/*
 * Decorator node that runs its wrapped node on each call and swaps Success and Failure, returning
 * Running unchanged.
 */
using ni.ai.b3;
using ni.ai.b3.nodes;
using ni.game.logic;
using EditorEvents;

namespace ni.ai.b3.nodes
{
public class NegationDecorator : Node
{
private Node myNode;

public NegationDecorator( Node node ) : base ("NegationDecorator")
{
myNode = node;
}

public override NodeResult
doJob(EditorEvents.ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
NodeResult r = myNode.doJob(entity, blackboard);

switch ( r )
{
case NodeResult.Success:
return NodeResult.Failure;
case NodeResult.Failure:
return NodeResult.Success;
}
return r;
}
}
}
