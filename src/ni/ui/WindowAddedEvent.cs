/*
 * Fired by WindowManager.addWindow once a window is on its layer.
 */
using ni.game.based;
using ni.events;

namespace ni.ui {
    public class WindowAddedEvent : AbstractEvent {
        public BaseObject myWindow;

        public WindowAddedEvent(BaseObject window) {
            myWindow = window;
        }
    }
}
