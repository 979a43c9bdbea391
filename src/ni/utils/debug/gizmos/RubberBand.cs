using ni.game.based;
using Tweening;
using UnityEngine;

namespace ni.utils.debug.gizmos
{
    /// <summary>
    ///     The level editor's selection frame: a left drag that starts on no object spans a box, told in
    ///     viewport coordinates by a RubberBandSelectionEvent when the button is released.
    /// </summary>
    public class RubberBand : MonoBehaviour
    {
        private bool myIsDragging;
        private Vector3 myStart;

        private void Update()
        {
            Camera camera = GameContext.getCamera();
            if (Input.GetMouseButtonDown(0) && BaseObject.getHoveredObject() == null)
            {
                myIsDragging = true;
                myStart = camera.ScreenToViewportPoint(Input.mousePosition);
            }
            else if (myIsDragging && Input.GetMouseButtonUp(0))
            {
                myIsDragging = false;
                Vector3 end = camera.ScreenToViewportPoint(Input.mousePosition);
                var bounds = new Bounds();
                bounds.SetMinMax(new Vector3(Mathf.Min(myStart.x, end.x), Mathf.Min(myStart.y, end.y), camera.nearClipPlane),
                    new Vector3(Mathf.Max(myStart.x, end.x), Mathf.Max(myStart.y, end.y), camera.farClipPlane));
                GameContext.eventRouter.fireEvent(new RubberBandSelectionEvent(bounds));
            }
        }

        private void OnDisable()
        {
            myIsDragging = false;
        }
    }
}
