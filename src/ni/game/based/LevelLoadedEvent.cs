/*
 * Event holding one LevelObject reference, fixed at construction through a readonly field.
 */
using ni.events;

namespace ni.game.based
{
    public class LevelLoadedEvent : AbstractEvent
    {
        public readonly LevelObject levelObject;

        public LevelLoadedEvent(LevelObject levelObject)
        {
            this.levelObject = levelObject;
        }
    }
}
