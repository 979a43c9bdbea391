/*
 * An event holding an entity and a flag, true for shown and false for hidden, both fixed at
 * construction.
 */
using App;
using ni.events;

namespace EditorEvents
{
    public class EntityShowHideEvent : AbstractEvent
    {
        public readonly Entity myEntity;
        public readonly bool myIsShow;

        public EntityShowHideEvent(Entity entity, bool isShow)
        {
            myEntity = entity;
            myIsShow = isShow;
        }
    }
}
