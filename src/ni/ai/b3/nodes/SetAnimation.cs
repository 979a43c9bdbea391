/*
 * Behaviour-tree node that sets the entity's mesh animation sequence and always succeeds. If
 * myAnimation is null, or the blackboard variable it names is missing, the node falls back to the
 * animator's default sequence.
 */
using ni.game.logic.features;
using ni.game.based;
using ni.utils.str;
using EditorEvents;
using Editor;
using ni.animation.mesh;

namespace ni.ai.b3.nodes
{
public class SetAnimation : Node
{
private ni.utils.str.Str myAnimation;
private bool myKeyForBlackboard;

public SetAnimation(Str animation, bool keyForBlackboard = false) : base("SetAnimation")
{
myAnimation = animation;
myKeyForBlackboard = keyForBlackboard;
}

public override NodeResult
doJob(EditorEvents.ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
var meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
if ( myAnimation != null )
{
if ( myKeyForBlackboard )
{
// In this mode myAnimation names a blackboard variable rather than a sequence, and the variable's
// string value is wrapped with Str.create before use.
string animation = blackboard.getStringVar(myAnimation);
if ( animation != null )
{
meshAnimatorComponent.Animator().setSequence(Str.create(animation), SequenceSwitchType.Normal);
return NodeResult.Success;
}
}
else
{
meshAnimatorComponent.Animator().setSequence(myAnimation, SequenceSwitchType.Normal);
return NodeResult.Success;
}
}

meshAnimatorComponent.Animator().setSequence(meshAnimatorComponent.Animator().getDefaultSequence(), SequenceSwitchType.Normal);
return NodeResult.Success;
}
}
}
