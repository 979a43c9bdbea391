// Stands in for Unity's UnityEngine.EventSystems.EventSystem: the scene's UI event hub. A left click (pressed and released
// over one button) on a canvas goes to the topmost graphic under the pointer and up from it to the first enabled Button,
// whose onClick it invokes; the canvases are screen-space overlays, their rectangles in screen points.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        private Button myPressed;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
                myPressed = buttonAt(Input.mousePosition);
            if (Input.GetMouseButtonUp(0))
            {
                Button pressed = myPressed;
                myPressed = null;
                if (pressed != null && pressed == buttonAt(Input.mousePosition))
                    pressed.onClick.Invoke();
            }
        }

        /// <summary>The enabled Button that takes a click at the screen point: the topmost graphic's, or its parents'.</summary>
        private static Button buttonAt(Vector2 point)
        {
            Graphic top = null;
            foreach (Canvas canvas in FindObjectsOfType(typeof(Canvas)))
                if (canvas.isActiveAndEnabled)
                    top = topmost(canvas.transform, point, top);
            for (Transform t = top != null ? top.transform : null; t != null; t = t.parent)
            {
                Button button = t.GetComponent<Button>();
                if (button != null && button.isActiveAndEnabled)
                    return button;
            }
            return null;
        }

        /// <summary>The last drawn (later siblings and children over earlier ones) active graphic whose rectangle holds the point.</summary>
        private static Graphic topmost(Transform t, Vector2 point, Graphic top)
        {
            if (!t.gameObject.activeInHierarchy)
                return top;
            Graphic graphic = t.GetComponent<Graphic>();
            if (graphic != null && graphic.isActiveAndEnabled && t is RectTransform r)
            {
                Vector3 min = r.TransformPoint(r.rect.min), max = r.TransformPoint(r.rect.max);
                if (point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y)
                    top = graphic;
            }
            for (int i = 0; i < t.childCount; i++)
                top = topmost(t.GetChild(i), point, top);
            return top;
        }
    }
}
