using ni.utils.math;
using UnityEngine;

namespace ni.ui.alignment
{
    /// <summary>
    ///     The points of a window, as parts of its width (from the left) and of its height (from the top), and the
    ///     placing of one window's point at another window's: rb(a, b) puts a at b's right-bottom corner, by a's
    ///     top-left unless another of its points is named (by default an object's left and top, or its centre
    ///     along a side where the target's point is a centre).
    /// </summary>
    public static class Anchor
    {
        public static readonly Vector2 TOP_LEFT = new Vector2(0f, 0f);
        public static readonly Vector2 TOP = new Vector2(0.5f, 0f);
        public static readonly Vector2 TOP_RIGHT = new Vector2(1f, 0f);
        public static readonly Vector2 LEFT = new Vector2(0f, 0.5f);
        public static readonly Vector2 CENTER = new Vector2(0.5f, 0.5f);
        public static readonly Vector2 RIGHT = new Vector2(1f, 0.5f);
        public static readonly Vector2 BOTTOM_LEFT = new Vector2(0f, 1f);
        public static readonly Vector2 BOTTOM = new Vector2(0.5f, 1f);
        public static readonly Vector2 BOTTOM_RIGHT = new Vector2(1f, 1f);

        public static void lt(AlignmentHolder obj, AlignmentHolder target, float dx = 0f, float dy = 0f, Vector2? anchor = null)
        {
            place(obj, target, TOP_LEFT, dx, dy, anchor);
        }

        public static void rt(AlignmentHolder obj, AlignmentHolder target, float dx = 0f, float dy = 0f, Vector2? anchor = null)
        {
            place(obj, target, TOP_RIGHT, dx, dy, anchor);
        }

        public static void lb(AlignmentHolder obj, AlignmentHolder target, float dx = 0f, float dy = 0f, Vector2? anchor = null)
        {
            place(obj, target, BOTTOM_LEFT, dx, dy, anchor);
        }

        public static void rb(AlignmentHolder obj, AlignmentHolder target, float dx = 0f, float dy = 0f, Vector2? anchor = null)
        {
            place(obj, target, BOTTOM_RIGHT, dx, dy, anchor);
        }

        /// <summary>Moves obj so that its anchor point lies at the target's point, shifted by dx, dy (world units, y up).</summary>
        public static void place(AlignmentHolder obj, AlignmentHolder target, Vector2 point, float dx, float dy, Vector2? anchor)
        {
            Vector2 own = anchor ?? new Vector2(point.x == 0.5f ? 0.5f : 0f, point.y == 0.5f ? 0.5f : 0f);
            float x = target.getAbsoluteX().getValue().asFloat() + point.x * target.getWidthCalcVar().getValue().asFloat()
                - own.x * obj.getWidthCalcVar().getValue().asFloat();
            float y = target.getAbsoluteY().getValue().asFloat() - point.y * target.getHeightCalcVar().getValue().asFloat()
                + own.y * obj.getHeightCalcVar().getValue().asFloat();
            obj.getAbsoluteX().setValue(x + dx);
            obj.getAbsoluteY().setValue(y + dy);
        }
    }
}
