/*
 * Behaviour tree condition that compares the role of the entity's bound game object descriptor
 * with a fixed role.
 */
using Editor;
using EditorEvents;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
    /// <summary>Succeeds when the entity's descriptor has the given role.</summary>
    public class CheckRole : Node
    {
        private readonly Str myRole;

        public CheckRole(Str role) : base("CheckRole")
        {
            myRole = role;
        }

        public override NodeResult doJob(ForwardingEntity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
        {
            EntityBindings bindings = entity.GetComponent<EntityBindings>(EntityBindings.index);
            // Fails instead of throwing when the entity has no bindings or no descriptor; the
            // roles are compared with the == of Str.
            if (bindings != null && bindings.myGameObjectDescriptor != null && bindings.myGameObjectDescriptor.getRole() == myRole)
            {
                return NodeResult.Success;
            }
            return NodeResult.Failure;
        }
    }
}
