/*
 * Event pairing an entity with a MeshAnimator, both assigned by the constructor and exposed as
 * public fields.
 */
using ni.events;
using ni.animation.mesh;
using App;

namespace EditorEvents
{
public class EntityAnimatorEvent : AbstractEvent
{
    public Entity entity;
    public MeshAnimator meshAnimator;

    public EntityAnimatorEvent(Entity target, MeshAnimator animator)
    {
        entity = target;
        meshAnimator = animator;
    }
}
}
