namespace ni.tween.ease
{
    /// <summary>
    ///     Ease functions (InterpolateFunction): the value at time t of a move from b by c over duration d.
    /// </summary>
    public static class EaseFunctions2
    {
        /// <summary>Even speed.</summary>
        public static float Linear(float t, float b, float c, float d)
        {
            return c * t / d + b;
        }

        /// <summary>Quadratic, speeding up from the start.</summary>
        public static float EaseIn(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t + b;
        }

        /// <summary>Quadratic, speeding up to the middle, then slowing down to the end.</summary>
        public static float QuadInOut(float t, float b, float c, float d)
        {
            t /= d / 2f;
            if (t < 1f)
            {
                return c / 2f * t * t + b;
            }
            t -= 1f;
            return -c / 2f * (t * (t - 2f) - 1f) + b;
        }
    }
}
