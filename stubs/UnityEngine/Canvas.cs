// Stands in for Unity's UnityEngine.Canvas: the root of a UI tree (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Canvas, this stub has no renderMode or sortingOrder.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
    }
}
