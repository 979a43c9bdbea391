/*
 * Declares an event type that derives from AbstractEvent and adds no members of its own.
 */
using ni.events;

namespace EditorEvents
{
    public class EditorEvent : AbstractEvent
    {
    }
}
