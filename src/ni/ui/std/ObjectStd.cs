using UnityEngine;

namespace ni.ui.std
{
    /// <summary>
    ///     An element of the screen's canvas made in code: its GameObject with a RectTransform, placed in its
    ///     parent's rectangle by alignment, position and size.
    /// </summary>
    public class ObjectStd
    {
        protected RectTransform myRectTransform;

        public GameObject gameObject { get; private set; }

        protected void _init(string name)
        {
            gameObject = new GameObject(name);
            myRectTransform = gameObject.AddComponent<RectTransform>();
        }

        public RectTransform getRectTransform()
        {
            return myRectTransform;
        }

        /// <summary>The pivot's place from the alignment's point, and the size (added to the parent's where stretched).</summary>
        public void setRectTransform(Vector2 position, Vector2 size)
        {
            myRectTransform.sizeDelta = size;
            myRectTransform.anchoredPosition = position;
        }

        public void setAlignment(AlignmentStd alignment)
        {
            switch (alignment)
            {
                case AlignmentStd.TopLeft:
                    myRectTransform.anchorMin = myRectTransform.anchorMax = myRectTransform.pivot = new Vector2(0, 1);
                    break;
                case AlignmentStd.StretchStretch:
                    myRectTransform.anchorMin = Vector2.zero;
                    myRectTransform.anchorMax = Vector2.one;
                    myRectTransform.pivot = new Vector2(0.5f, 0.5f);
                    break;
            }
        }

        public void setPivot(Vector2 pivot)
        {
            myRectTransform.pivot = pivot;
        }

        /// <summary>The child keeps its alignment, position and size, now within this one's rectangle.</summary>
        public void addChild(ObjectStd child)
        {
            child.gameObject.transform.SetParent(myRectTransform, false);
        }
    }
}
