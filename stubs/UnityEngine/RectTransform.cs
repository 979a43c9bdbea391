// Stands in for Unity's UnityEngine.RectTransform: a Transform with a rectangle placed in its parent's by anchors,
// pivot, anchored position and size delta (the anchors' share of the parent's size plus the size delta).
// Adding one to a GameObject takes the place of its Transform, as in Unity.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 myAnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 myAnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 myPivot = new Vector2(0.5f, 0.5f);

        private RectTransform() { }

        public Vector2 anchorMin { get => myAnchorMin; set => change(() => myAnchorMin = value); }
        public Vector2 anchorMax { get => myAnchorMax; set => change(() => myAnchorMax = value); }
        public Vector2 pivot { get => myPivot; set => change(() => myPivot = value); }
        private Vector2 mySizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta { get => mySizeDelta; set => change(() => mySizeDelta = value); }

        /// <summary>A change of the rectangle keeps its anchored position and those of the rectangles below, as in Unity.</summary>
        private void change(System.Action apply)
        {
            var below = new System.Collections.Generic.List<(RectTransform, Vector2)>();
            below.Add((this, anchoredPosition));
            collect(this, below);
            apply();
            foreach ((RectTransform t, Vector2 p) in below)
                t.anchoredPosition = p;
        }

        private static void collect(Transform t, System.Collections.Generic.List<(RectTransform, Vector2)> below)
        {
            foreach (Transform child in t.myChildren)
            {
                if (child is RectTransform r)
                    below.Add((r, r.anchoredPosition));
                collect(child, below);
            }
        }

        /// <summary>The pivot's place from the anchors' point in the parent's rectangle (the pivot's share between the anchors).</summary>
        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - anchorPoint();
            set { Vector2 p = anchorPoint() + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }

        /// <summary>In local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform p)
                    size += Vector2.Scale(p.rect.size, myAnchorMax - myAnchorMin);
                return new Rect(-Vector2.Scale(myPivot, size), size);
            }
        }

        private Vector2 anchorPoint()
        {
            if (!(parent is RectTransform p))
                return Vector2.zero;
            Rect r = p.rect;
            return r.min + Vector2.Scale(r.size, myAnchorMin + Vector2.Scale(myPivot, myAnchorMax - myAnchorMin));
        }
    }
}
