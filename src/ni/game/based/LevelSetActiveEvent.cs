/*
 * Event that pairs a LevelObject with an isActive flag; both are public fields set by the
 * constructor.
 */
using ni.events;

namespace ni.game.based
{
    public class LevelSetActiveEvent : AbstractEvent
    {
        public LevelObject levelObject;
        public bool isActive;

        public LevelSetActiveEvent(LevelObject levelObject, bool isActive)
        {
            this.levelObject = levelObject;
            this.isActive = isActive;
        }
    }
}
