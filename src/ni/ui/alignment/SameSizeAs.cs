using ni.game.based;
using ni.utils.math;
using UnityEngine;

namespace ni.ui.alignment
{
    /// <summary>
    ///     Gives an object the size of another's window and lays it over it, anchor at the same point (top-left by
    ///     default), when laid out; the object no longer counts when its parent fits its children.
    /// </summary>
    public class SameSizeAs : LayoutDelegate
    {
        public SameSizeAs(BaseObject obj, BaseObject target, Vector2? anchor = null, float dx = 0f, float dy = 0f)
            : base(() =>
            {
                AlignmentHolder holder = obj.getAlignmentHolder();
                AlignmentHolder targetHolder = target.getAlignmentHolder();
                holder.getWidthCalcVar().setValue(targetHolder.getWidthCalcVar().getValue().asFloat());
                holder.getHeightCalcVar().setValue(targetHolder.getHeightCalcVar().getValue().asFloat());
                Vector2 point = anchor ?? Anchor.TOP_LEFT;
                Anchor.place(obj.getAlignmentHolder(), targetHolder, point, dx, dy, point);
            })
        {
            obj.IgnoredChildForResize = true;
        }
    }
}
