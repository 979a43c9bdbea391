/*
 * Event with no fields; listeners respond to its type alone.
 */
using ni.events;
namespace EditorEvents
{
public class ResetRequestEvent : AbstractEvent
{
}
}
