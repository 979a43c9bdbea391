using ni.game.based;
using UnityEngine;

namespace ni.ui.alignment
{
    /// <summary>Places an object at the centre of the left edge of another when laid out (see Anchor).</summary>
    public class LC : LayoutDelegate
    {
        public LC(BaseObject obj, BaseObject target, Vector2? anchor = null, float dx = 0f, float dy = 0f)
            : base(() => Anchor.place(obj.getAlignmentHolder(), target.getAlignmentHolder(), Anchor.LEFT, dx, dy, anchor))
        {
        }
    }
}
