using Audio;

namespace ni.ui.alignment
{
    /// <summary>A step of an object's layout, run each time the object is laid out (BaseObject.addLayout).</summary>
    public class LayoutDelegate
    {
        private readonly ActionCallback myLayout;

        public LayoutDelegate(ActionCallback layout)
        {
            myLayout = layout;
        }

        public void apply()
        {
            myLayout();
        }
    }
}
