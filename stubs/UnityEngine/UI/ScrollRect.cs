// Stands in for Unity's UnityEngine.UI.ScrollRect: the content rectangle scrolled inside the viewport (no pointer drags it here).
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
    }
}
