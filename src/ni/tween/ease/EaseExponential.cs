using System;

namespace ni.tween.ease
{
    /// <summary>
    ///     Exponential ease functions (InterpolateFunction): the value at time t of a move from b by c
    ///     over duration d.
    /// </summary>
    public static class EaseExponential
    {
        /// <summary>The usual ease: fast from the start, slowing down sharply to the end.</summary>
        public static float Standard(float t, float b, float c, float d)
        {
            return t >= d ? b + c : c * (1f - (float)Math.Pow(2, -10f * t / d)) + b;
        }

        /// <summary>Slow from the start, speeding up sharply to the end.</summary>
        public static float easeIn(float t, float b, float c, float d)
        {
            return t <= 0f ? b : c * (float)Math.Pow(2, 10f * (t / d - 1f)) + b;
        }

        /// <summary>Speeding up sharply to the middle, then slowing down sharply to the end.</summary>
        public static float easeInOut(float t, float b, float c, float d)
        {
            return t < d / 2f ? easeIn(t * 2f, b, c / 2f, d) : Standard(t * 2f - d, b + c / 2f, c / 2f, d);
        }

        /// <summary>Slowing down sharply to the middle, then speeding up sharply again.</summary>
        public static float easeOutIn(float t, float b, float c, float d)
        {
            return t < d / 2f ? Standard(t * 2f, b, c / 2f, d) : easeIn(t * 2f - d, b + c / 2f, c / 2f, d);
        }
    }
}
