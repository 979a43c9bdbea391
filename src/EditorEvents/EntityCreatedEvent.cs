using ni.events;

namespace EditorEvents
{
    /// <summary>A gameplay entity was created, by another one (the creator) or by the level (null).</summary>
    public class EntityCreatedEvent : AbstractEvent
    {
        public readonly ForwardingEntity myEntity;
        public readonly ForwardingEntity myCreator;

        public EntityCreatedEvent(ForwardingEntity entity, ForwardingEntity creator)
        {
            myEntity = entity;
            myCreator = creator;
        }
    }
}
