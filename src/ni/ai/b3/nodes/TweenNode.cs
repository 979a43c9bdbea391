/*
 * Behaviour-tree node that returns Running until a fixed delay has passed in real time, and then
 * returns Success. The deadline is kept in the current blackboard stack entry's myFloat.
 */
using ni.ai.b3.nodes;
using ni.game.based;
using ni.utils.math;
using ni.utils.debug;
using UnityEngine;
using Audio;
using EditorEvents;
using Editor;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.utils.str;
using Tweening;

namespace ni.ai.b3.nodes
{
public
class TweenNode
: Node
{
    private readonly float myDelay;

public
TweenNode( int millisecs, FloatCallbackAlt operation )
    : base( "TweenNode" )
{
    // Stores the delay in seconds, so 250 ms becomes 0.25.
    myDelay     = millisecs / 1000f;
}

public override
NodeResult doJob( ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running )
{
    Blackboard.StackEntry be = blackboard.getCurrentNode();
    if ( be.myFloat == 0f ) // first time
    {
        be.myFloat = GameTime.GetRealtimeSinceStartup(true) + myDelay;
    }

    if ( be.myFloat - GameTime.GetRealtimeSinceStartup(true) >= 0f )
    {
        return NodeResult.Running;
    }

    return NodeResult.Success;
}
}
}
