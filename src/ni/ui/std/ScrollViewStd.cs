using UnityEngine;
using UnityEngine.UI;

namespace ni.ui.std
{
    /// <summary>A window onto a larger content: the content lies in the viewport, which stretches over the view.</summary>
    public class ScrollViewStd : ObjectStd
    {
        private readonly ScrollRect myScrollRect;
        private readonly ImageStd myViewport = new ImageStd("Viewport");

        public ScrollViewStd(string name)
        {
            _init(name);
            myScrollRect = gameObject.AddComponent<ScrollRect>();
            myViewport.setAlignment(AlignmentStd.StretchStretch);
            myViewport.setRectTransform(Vector2.zero, Vector2.zero);
            addChild(myViewport);
            myScrollRect.viewport = myViewport.getRectTransform();
        }

        /// <summary>The element becomes the scrolled content, keeping its alignment, position and size.</summary>
        public void addContent(ObjectStd content)
        {
            myViewport.addChild(content);
            myScrollRect.content = content.getRectTransform();
        }
    }
}
