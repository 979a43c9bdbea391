/*
 * Event carrying one object type string, readonly after construction.
 */
using ni.events;
using ni.utils.str;

namespace EditorEvents
{
public class ObjectTypeEvent : AbstractEvent
{
    public readonly Str objectType;
    public ObjectTypeEvent(Str type) {
        objectType = type;
    }
}
}
