using System;

namespace Tweening
{
    /// <summary>Builds ease functions shaped by parameters.</summary>
    public static class EaseFactory
    {
        /// <summary>
        ///     A bounce: the value moves evenly from b to b + c while swelling by the factor peak,
        ///     most at the part peakAt of the duration, back to none at both ends.
        /// </summary>
        public static InterpolateFunction Create(float peak, float peakAt)
        {
            return (t, b, c, d) =>
            {
                float p = d > 0f ? Math.Min(t / d, 1f) : 1f;
                double swell = p < peakAt ? Math.Sin(Math.PI / 2 * p / peakAt) : Math.Cos(Math.PI / 2 * (p - peakAt) / (1f - peakAt));
                return (b + c * p) * (1f + (peak - 1f) * (float)swell);
            };
        }
    }
}
