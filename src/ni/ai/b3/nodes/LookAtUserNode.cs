/*
 * Behaviour-tree node that turns an entity toward a fixed orientation of 3π/2 radians in π/8
 * steps, one step per myDelay seconds of real time. The deadline for the next step is kept in the
 * current stack entry's myFloat. The node returns Running while waiting or turning, and Success
 * once the orientation equals the target.
 */
using ni.ai.b3;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.features;
using EditorEvents;
using Editor;
using ni.utils.math;

namespace ni.ai.b3.nodes
{
public class LookAtUserNode : Node
{
private readonly float myDelay;
private const float DirectionAtUser = (float) (3f*System.Math.PI/2f);
private const float cameraAngle = (float) (System.Math.PI/8f);

public LookAtUserNode(int millisecs) : base("LookAtUserNode")
{
myDelay = millisecs / 1000f;
}

public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
var be = blackboard.getCurrentNode();
if (NIMathUtils.zero(be.myFloat))
{
// first time
be.myFloat = Tweening.GameTime.GetRealtimeSinceStartup(true) + myDelay;
}

if (be.myFloat - Tweening.GameTime.GetRealtimeSinceStartup(true) >= 0f)
{
return NodeResult.Running;
}

var angleComponent = entity.GetComponent<OrientationComponent>(OrientationComponent.index);
var angle = angleComponent.GetOrientation();
// Maps negative angles into the positive range first, so −π/2 becomes 3π/2 and succeeds at once.
if (angle < 0)
{
angle += (float) (System.Math.PI*2);
}

if (NIMathUtils.equal(DirectionAtUser, angle))
{
return NodeResult.Success;
}

if (DirectionAtUser - angle > 0)
{
angle += cameraAngle;
if (angle > DirectionAtUser)
{
angle = DirectionAtUser;
}
}
else
{
angle -= cameraAngle;
if (angle < DirectionAtUser)
{
angle = DirectionAtUser;
}
}

angleComponent.SetOrientation(angle);
be.myFloat = Tweening.GameTime.GetRealtimeSinceStartup(true) + myDelay;

return NodeResult.Running;
}
}
}
