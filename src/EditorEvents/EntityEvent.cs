using App;
using ni.events;

namespace EditorEvents
{
    /// <summary>Something happened to the entity that its views (hover popups) should let go of.</summary>
    public class EntityEvent : AbstractEvent
    {
        public readonly Entity myEntity;

        public EntityEvent(Entity entity)
        {
            myEntity = entity;
        }
    }
}
