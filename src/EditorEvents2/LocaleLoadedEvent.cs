using ni.events;
using Tweening;

namespace EditorEvents2 {
    /// <summary>Fired when a language's texts have been loaded and made current.</summary>
    public class LocaleLoadedEvent : AbstractEvent {
        private static readonly LocaleLoadedEvent myLocaleLoadedEvent = new LocaleLoadedEvent();

        public static void Fire() {
            GameContext.eventRouter.fireEvent(myLocaleLoadedEvent);
        }

        public static void addListener(EventCallback<LocaleLoadedEvent> callback) {
            GameContext.eventRouter.registerListener(callback);
        }
    }
}
