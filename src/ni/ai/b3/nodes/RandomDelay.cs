/*
 * Behaviour-tree node that succeeds after a random real-time wait of myDelay ± myDiff
 * milliseconds, with the deadline kept in the current stack entry's myFloat. An optional child
 * node runs on every call and ends the wait early once it returns Success.
 */
using ni.utils.math;
using EditorEvents;
using Tweening;

namespace ni.ai.b3.nodes
{
public class RandomDelay : Node
{
private int myDelay;
private int myDiff;
private Node myNode;


public RandomDelay( int millisecs, int diff, Node tillSuccess = null ) : base("Delay")
{
myDelay = millisecs;
myDiff = diff;
myNode = tillSuccess;
}

public override NodeResult doJob(EditorEvents.ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
if ( myNode != null )
{
NodeResult r = myNode.doJob(entity, blackboard, childResult);

if ( r == NodeResult.Success )
{
return NodeResult.Success;
}
}

Blackboard.StackEntry be = blackboard.getCurrentNode();
if ( be.myFloat == 0f )
{
// first time
var target = NIMathUtils.randomNormal(myDelay - myDiff, myDelay + myDiff) / 1000f;
// The deadline comes from a draw between myDelay − myDiff and myDelay + myDiff ms, turned into
// seconds: 1000 and 200 give 0.8 to 1.2 s from now.
be.myFloat = GameTime.GetRealtimeSinceStartup(true) + target;
}

if ( GameTime.GetRealtimeSinceStartup(true) < be.myFloat )
{
return NodeResult.Running;
}

return NodeResult.Success;
}
}
}
