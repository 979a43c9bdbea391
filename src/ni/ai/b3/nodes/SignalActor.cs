/*
 * Behaviour-tree action that fires its fixed signal string through the blackboard and then returns
 * Success at once, without waiting for any response.
 */
using ni.ai.b3.nodes;
using ni.game.based;
using UnityEngine;
using EditorEvents;
using Editor;

namespace ni.ai.b3.nodes
{
public class SignalActor : Node
{
private string mySignal;

public SignalActor(string signal) : base("SignalActor")
{
mySignal = signal;
}

public override NodeResult
doJob(EditorEvents.ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
blackboard.fireSignal(mySignal);
return NodeResult.Success;
}
}
}
