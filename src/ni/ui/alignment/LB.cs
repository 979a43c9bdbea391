using ni.game.based;
using UnityEngine;

namespace ni.ui.alignment
{
    /// <summary>Places an object at the left-bottom corner of another when laid out (see Anchor).</summary>
    public class LB : LayoutDelegate
    {
        public LB(BaseObject obj, BaseObject target, Vector2? anchor = null, float dx = 0f, float dy = 0f)
            : base(() => Anchor.place(obj.getAlignmentHolder(), target.getAlignmentHolder(), Anchor.BOTTOM_LEFT, dx, dy, anchor))
        {
        }
    }
}
