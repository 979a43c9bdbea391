/*
 * Behaviour-tree action that writes its fixed message to Unity's Debug.Log each time it runs and
 * then returns Success.
 */
using ni.ai.b3.nodes;
using ni.game.based;
using UnityEngine;
using EditorEvents;
using Editor;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
public
class TraceNode
: Node
{
    private readonly string myText;

public
TraceNode( string message )
    : base( "TraceNode" )
{
    myText = message;
}

public override
NodeResult doJob( ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running )
{
    Debug.Log( myText );
    return NodeResult.Success;
}
}
}
