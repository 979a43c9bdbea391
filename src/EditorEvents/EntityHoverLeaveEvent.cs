/*
 * An event naming the forwarding entity whose hover ends; the entity is set once, at construction.
 */
using ni.events;

namespace EditorEvents
{
    public class EntityHoverLeaveEvent : AbstractEvent
    {
        public readonly ForwardingEntity entity;

        public EntityHoverLeaveEvent(ForwardingEntity entity)
        {
            this.entity = entity;
        }
    }
}
