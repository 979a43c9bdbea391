// Stands in for Unity's UnityEngine.EventSystems.BaseInput: the input an EventSystem module reads.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Empty in this stub; Unity's BaseInput reads mouse, touch and axis input for the input
    /// modules.
    /// </summary>
    public class BaseInput : MonoBehaviour
    {
    }
}
