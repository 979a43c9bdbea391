using ni.game.based;
using UnityEngine;

namespace ni.ui.alignment
{
    /// <summary>Places an object at the left-top corner of another when laid out (see Anchor).</summary>
    public class LT : LayoutDelegate
    {
        public LT(BaseObject obj, BaseObject target, Vector2? anchor = null, float dx = 0f, float dy = 0f)
            : base(() => Anchor.place(obj.getAlignmentHolder(), target.getAlignmentHolder(), Anchor.TOP_LEFT, dx, dy, anchor))
        {
        }
    }
}
