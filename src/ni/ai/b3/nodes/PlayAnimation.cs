/*
 * Behaviour-tree node that waits until the entity's worker actions are complete, then plays one of
 * its idle animations picked at random. It succeeds after that idle has ended idleCount times. Its
 * state lives in the entity's BlackboardComponent under str_workingProcess, not in the blackboard
 * argument. The complete value from DoWorkerActions starts playback and switches the state to
 * running, and an end-of-animation hook counts the ends in str_idleCount and sets the state to
 * complete.
 */
using ni.game.logic.features;
using EditorEvents;
using Editor;
using ni.animation.mesh;
using ni.game.logic;
using ni.utils.math;
using Tweening;

namespace ni.ai.b3.nodes
{
public class PlayAnimation : Node
{
private readonly IdleAnimationFeature.Animation[] myAnimations;

public PlayAnimation( IdleAnimationFeature.Animation[] animations) : base("SetAnimation")
{
myAnimations = animations;
}

public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
{
var blackBoardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);

if(blackBoardComponent.myBlackboard.get(SystemStrings.str_workingProcess) == DoWorkerActions.str_workerActionsComplete)
{
blackBoardComponent.myBlackboard.set(SystemStrings.str_workingProcess, str_workerAnimationRunning);

var meshAnimatorComponent = entity.GetComponent<MeshAnimationComponent>(MeshAnimationComponent.index);
var deltaTimeUpdaterComponent = entity.GetComponent<AnimationComponent>(AnimationComponent.index);

var i = NIMathUtils.randomNormal(0, myAnimations.Length);
var idle = myAnimations[i];

deltaTimeUpdaterComponent.Stop(() =>
{
ni.utils.EntityUtils.setCamera(entity);
meshAnimatorComponent.Animator().setSequence(idle.name, SequenceSwitchType.Normal);
GameContext.audioManager.playSound("worker_happy", false);
deltaTimeUpdaterComponent.StartPlaying();

}, SequenceSwitchType.Normal);

// Resets the end counter before the hook is installed, so a count left from an earlier run cannot
// cut this one short.
blackBoardComponent.myBlackboard.set(SystemStrings.str_idleCount, 0);

meshAnimatorComponent.Animator().setEndAnimationHook(() =>
{
var count = 0;
if (blackBoardComponent.myBlackboard.containsKey(SystemStrings.str_idleCount))
{
count = (int) blackBoardComponent.myBlackboard.get(SystemStrings.str_idleCount);
}

count++;
// For example, with idleCount 3 the first two ends store 1 and 2, and the third sets complete and
// removes the counter.
if (count >= idle.idleCount)
{
blackBoardComponent.myBlackboard.set(SystemStrings.str_workingProcess, str_workerAnimationComplete);
blackBoardComponent.myBlackboard.remove(SystemStrings.str_idleCount);
}
else
{
blackBoardComponent.myBlackboard.set(SystemStrings.str_idleCount, count);
}
});
}

// A missing state also counts as done, so the node succeeds at once if no work was started.
if (blackBoardComponent.myBlackboard.get(SystemStrings.str_workingProcess) == null
|| blackBoardComponent.myBlackboard.get(SystemStrings.str_workingProcess) == str_workerAnimationComplete)
{
blackBoardComponent.myBlackboard.remove(SystemStrings.str_workingProcess);
return NodeResult.Success;
}

return NodeResult.Running;
}

private static readonly ni.utils.str.Str str_workerAnimationRunning = ni.utils.str.Str.create("workerAnimationRunning");
private static readonly ni.utils.str.Str str_workerAnimationComplete = ni.utils.str.Str.create("workerAnimationComplete ");
}
}
