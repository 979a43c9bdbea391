/*
 * Declares GameEventTwo, an event type deriving from AbstractEvent that adds no members.
 */
using ni.events;

namespace EditorEvents2 {
    public class GameEventTwo : AbstractEvent {
    }
}
