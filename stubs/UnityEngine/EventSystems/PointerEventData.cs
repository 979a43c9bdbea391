// Stands in for Unity's UnityEngine.EventSystems.PointerEventData: a pointer event's data.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Empty in this stub, so a click handler gets no data from it; Unity's holds the pointer's
    /// position, button and more.
    /// </summary>
    public class PointerEventData
    {
    }
}
