/*
 * Behaviour-tree condition that succeeds when the blackboard bool variable named at construction
 * is true and fails otherwise, so it never returns Running.
 */
using ni.ai.b3;
using ni.game.logic;
using UnityEngine;
using Editor;
using ni.game.logic.features;
using ni.utils.math;
using ni.utils.str;
using ni.utils.debug;
using Tweening;

namespace ni.ai.b3.nodes
{
public class IfBoolVar : Node
{
private ni.utils.str.Str myName;

public IfBoolVar( ni.utils.str.Str name ) : base ("IfBoolVar")
{
myName = name;
}

public override NodeResult
doJob(EditorEvents.ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
if ( blackboard.getBoolVar(myName) )
{
return NodeResult.Success;
}
return NodeResult.Failure;
}
}
}
