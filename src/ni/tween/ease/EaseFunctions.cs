// The eases are listed by EaseRegistry from this namespace; the game's files reach them through `using Tweening`.
global using ni.tween.ease;
using System;

namespace ni.tween.ease
{
    /// <summary>
    ///     Ease functions (InterpolateFunction): the value at time t of a move from b by c over duration d.
    /// </summary>
    public static class EaseFunctions
    {
        /// <summary>Quadratic, slowing down to the end.</summary>
        public static float QuadOut(float t, float b, float c, float d)
        {
            t /= d;
            return -c * t * (t - 2f) + b;
        }

        /// <summary>Quadratic, slowing down to the middle, then speeding up again.</summary>
        public static float easeOutIn(float t, float b, float c, float d)
        {
            return t < d / 2f ? QuadOut(t * 2f, b, c / 2f, d) : EaseFunctions2.EaseIn(t * 2f - d, b + c / 2f, c / 2f, d);
        }

        /// <summary>Cubic, slowing down to the end.</summary>
        public static float easeOutCubic(float t, float b, float c, float d)
        {
            t = t / d - 1f;
            return c * (t * t * t + 1f) + b;
        }

        /// <summary>Half a sine wave: speeding up from the start, slowing down to the end.</summary>
        public static float Sin(float t, float b, float c, float d)
        {
            return -c / 2f * ((float)Math.Cos(Math.PI * t / d) - 1f) + b;
        }

        /// <summary>Smoothstep: gentle at both ends.</summary>
        public static float Smooth(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * (3f - 2f * t) + b;
        }
    }
}
