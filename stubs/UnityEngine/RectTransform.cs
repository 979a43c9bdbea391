// Stands in for Unity's UnityEngine.RectTransform: a Transform with a rectangle (size and pivot; the anchors sit together).
// Adding one to a GameObject takes the place of its Transform, as in Unity.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private RectTransform() { }

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>In local space, around the pivot.</summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
