using App;
using ni.events;

namespace ni.game.units
{
    /// <summary>A character was sent back to its base (the target); its path is set and may still be adjusted.</summary>
    public class SendCharacterToBaseEvent : AbstractEvent
    {
        public readonly Entity myEntity;
        public readonly Entity myTarget;

        public SendCharacterToBaseEvent(Entity entity, Entity target)
        {
            myEntity = entity;
            myTarget = target;
        }
    }
}
