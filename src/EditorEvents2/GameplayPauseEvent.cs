/*
 * Broadcasts a gameplay pause change through GameContext's event router, firing one shared static
 * instance so no Fire call allocates.
 */
using Tweening;
using ni.events;

namespace EditorEvents2 {
    public class GameplayPauseEvent : AbstractEvent {
        private static readonly GameplayPauseEvent myGameplayPauseEvent = new GameplayPauseEvent();
        
        public static void Fire() {
            GameContext.eventRouter.fireEvent(myGameplayPauseEvent);
        }
    }
}
