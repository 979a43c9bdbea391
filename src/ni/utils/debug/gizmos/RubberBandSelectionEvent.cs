using ni.events;
using UnityEngine;

namespace ni.utils.debug.gizmos
{
    /// <summary>The level editor's selection frame was drawn: its box in viewport coordinates (depth from the near to the far plane).</summary>
    public class RubberBandSelectionEvent : AbstractEvent
    {
        public readonly Bounds bounds;

        public RubberBandSelectionEvent(Bounds bounds)
        {
            this.bounds = bounds;
        }
    }
}
