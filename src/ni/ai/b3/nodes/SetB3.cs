/*
 * Behaviour-tree node that fetches another tree by name from its lookup table and passes it to
 * Guard.NullLocalVariable with a message naming that tree. It then installs the tree as the
 * blackboard's root task and succeeds.
 */
using System.Runtime.CompilerServices;
using ni.ai.b3.nodes;
using ni.game.based;
using UnityEngine;
using Collections;
using EditorEvents;
using Editor;
using ni.utils.debug;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
public class SetB3
: Node
{
    private ILookupTable myTable;
    private Str         myB3Name;

public
SetB3( ILookupTable table, Str b3Name )
    : base( "SetB3" )
{
    myTable  = table;
    myB3Name = b3Name;
}


public override
NodeResult doJob( ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running )
{
    Node node = myTable.GetNode(myB3Name);

    Guard.NullLocalVariable( node, "Cannot find B3: " + myB3Name );
    blackboard.setRootTask( node );
    return NodeResult.Success;
}
}
}
