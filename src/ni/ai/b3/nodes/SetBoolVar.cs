/*
 * Behaviour-tree action that writes the fixed bool given at construction into the named blackboard
 * variable and succeeds; IfBoolVar reads such variables.
 */
using ni.ai.b3.nodes;
using ni.game.based;
using UnityEngine;
using EditorEvents;
using Editor;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
public class SetBoolVar : Node
{
private ni.utils.str.Str myName;
private bool myValue;

public SetBoolVar(Str name, bool value) : base("SetBoolVar")
{
myName = name;
myValue = value;
}

public override NodeResult
doJob(EditorEvents.ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
blackboard.setBoolVar(myName, myValue);
return NodeResult.Success;
}
}
}
