/*
 * An event naming the forwarding entity whose hover starts; the entity is set once, at
 * construction.
 */
using ni.events;

namespace EditorEvents
{
    public class EntityHoverEnterEvent : AbstractEvent
    {
        public readonly ForwardingEntity entity;

        public EntityHoverEnterEvent(ForwardingEntity entity)
        {
            this.entity = entity;
        }
    }
}
