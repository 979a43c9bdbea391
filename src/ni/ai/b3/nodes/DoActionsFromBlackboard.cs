using Audio;
using Editor;
using EditorEvents;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
    /// <summary>Takes the callback stored under a key of the entity's blackboard (e.g. the actions at place) and calls it once.</summary>
    public class DoActionsFromBlackboard : Node
    {
        private readonly Str myKey;

        public DoActionsFromBlackboard(Str key) : base("DoActionsFromBlackboard")
        {
            myKey = key;
        }

        public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            BlackboardComponent blackboardComponent = entity.GetComponent<BlackboardComponent>(BlackboardComponent.index);
            ActionCallback actions = blackboardComponent.myBlackboard.get(myKey) as ActionCallback;
            // removed first: the actions may store the next ones under the same key
            blackboardComponent.myBlackboard.remove(myKey);
            if (actions != null)
            {
                actions();
            }
            return NodeResult.Success;
        }
    }
}
