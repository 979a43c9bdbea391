// Stands in for Unity's UnityEngine.EventSystems.StandaloneInputModule: the EventSystem's mouse and keyboard module.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Does nothing in this stub and derives straight from MonoBehaviour; Unity's derives from
    /// PointerInputModule and sends mouse and keyboard events.
    /// </summary>
    public class StandaloneInputModule : MonoBehaviour
    {
    }
}
