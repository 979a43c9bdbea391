/*
 * A window event carrying a target, an event type and a dispatcher callback, sent through the
 * game's event router. WindowManager listens to it and hands it to its layers from front to back.
 * Calling dispatch runs the callback the event was fired with. An event marked through reaches
 * inactive windows too and is not held back by modal layers.
 */
using ni.game.based;
using ni.events;
using Tweening;

namespace ni.ui {
    public class WindowEvent : AbstractEvent {
        /// <summary>
        /// Read once, when the class is first used, so GameContext.eventRouter must exist by then.
        /// </summary>
        private static readonly EventRouter staticEventRouter = GameContext.eventRouter;

        public delegate void Dispatcher();

        private readonly WindowEventType EventType;
        private readonly Dispatcher myDispatcher;
        public readonly object Target;
        public readonly bool myIsThrough;

        private WindowEvent(object target, WindowEventType eventType, Dispatcher dispatcher, bool isThrough = false) {
            Target = target;
            EventType = eventType;
            myDispatcher = dispatcher;
            myIsThrough = isThrough;
        }

        public void dispatch() {
            myDispatcher();
        }

        public static void listen(EventCallback<WindowEvent> callback) {
            staticEventRouter.registerListener(callback);
        }

        public static void btnClick(BaseObject target, Dispatcher dispatcher) {
            staticEventRouter.fireEvent(new WindowEvent(target, WindowEventType.BTN_CLICK, dispatcher, false));
        }

        public static void fireEvent(BaseObject target, WindowEventType eventType, Dispatcher dispatcher,
            bool isThrough = false) {
            
            staticEventRouter.fireEvent(new WindowEvent(target, eventType, dispatcher, isThrough));
        }

        public override string ToString() {
            return string.Empty + Target + " - " + EventType;
        }
    }
}
