/*
 * Event with no data; listeners act on its type alone.
 */
using ni.events;
namespace EditorEvents
{
public class ClearRequestEvent : AbstractEvent
{
}
}
