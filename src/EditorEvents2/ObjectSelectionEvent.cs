/*
 * Event carrying an object type string and an objects-mode flag, both assigned by the constructor.
 */
using ni.events;
using ni.utils.str;
namespace EditorEvents2
{
public class ObjectSelectionEvent : AbstractEvent
{
    public Str objectType;
    public bool isObjectsMode;
    public ObjectSelectionEvent(Str type, bool objectsMode) {
        objectType = type;
        isObjectsMode = objectsMode;
    }
}
}
