/*
 * Declares GameEventOne, an event type deriving from AbstractEvent that adds no members.
 */
using ni.events;

namespace EditorEvents2 {
    public class GameEventOne : AbstractEvent {
    }
}
