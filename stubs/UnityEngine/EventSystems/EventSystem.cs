// Stands in for Unity's UnityEngine.EventSystems.EventSystem: the scene's UI event hub (no uGUI events are routed here).
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}
