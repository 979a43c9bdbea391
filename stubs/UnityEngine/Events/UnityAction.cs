// Stands in for Unity's UnityEngine.Events.UnityAction: a callback with no arguments.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
