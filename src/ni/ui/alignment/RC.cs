using ni.game.based;
using UnityEngine;

namespace ni.ui.alignment
{
    /// <summary>Places an object at the centre of the right edge of another when laid out (see Anchor).</summary>
    public class RC : LayoutDelegate
    {
        public RC(BaseObject obj, BaseObject target, Vector2? anchor = null, float dx = 0f, float dy = 0f)
            : base(() => Anchor.place(obj.getAlignmentHolder(), target.getAlignmentHolder(), Anchor.RIGHT, dx, dy, anchor))
        {
        }
    }
}
