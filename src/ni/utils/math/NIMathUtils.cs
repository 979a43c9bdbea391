using System;
using System.Globalization;

namespace ni.utils.math
{
    public static class NIMathUtils
    {
        /// <summary>Floats closer than this count as equal.</summary>
        public const float Epsilon = 0.00001f;

        private static readonly FastRandom myRandom = createRandom();

        private static FastRandom createRandom()
        {
            var random = new FastRandom();
            random.setSeed(Environment.TickCount);
            return random;
        }

        /// <summary>The integer written in a text, 0 when it holds none.</summary>
        public static int ParseToInt(string text)
        {
            int result;
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>The number written in a text (a dot is the decimal point), 0 when it holds none.</summary>
        public static float ParseToFloat(string text)
        {
            float result;
            return TryParse(text, out result) ? result : 0f;
        }

        public static bool TryParse(string text, out int result)
        {
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        public static bool TryParse(string text, out long result)
        {
            return long.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        public static bool TryParse(string text, out float result)
        {
            return float.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>"true" or "false", in any case.</summary>
        public static bool TryParse(string text, out bool result)
        {
            return bool.TryParse(text?.Trim(), out result);
        }

        public static float roundXdigits(float value, int digits)
        {
            return (float)Math.Round(value, digits);
        }

        public static float truncate2digits(float value)
        {
            return (float)(Math.Truncate(value * 100.0) / 100.0);
        }

        public static bool equal(float a, float b)
        {
            return Math.Abs(a - b) < Epsilon;
        }

        public static bool notEqual(this float a, float b)
        {
            return !equal(a, b);
        }

        public static bool zero(float value)
        {
            return Math.Abs(value) < Epsilon;
        }

        public static bool notZero(float value)
        {
            return !zero(value);
        }

        /// <summary>A uniformly distributed integer in [min, max); min when the range is empty.</summary>
        public static int randomNormal(int min, int max)
        {
            return myRandom.randomNormal(min, max);
        }

        /// <summary>A float in [0, 1).</summary>
        public static float rndFloat()
        {
            return myRandom.randomNormal(0, 1 << 24) / (float)(1 << 24);
        }

        /// <summary>A float in (-1, 1), most likely near 0: the difference of two uniform ones.</summary>
        public static float randomBinomial()
        {
            return rndFloat() - rndFloat();
        }

        /// <summary>The vector with its x replaced.</summary>
        public static UnityEngine.Vector3 setX(this UnityEngine.Vector3 v, float x)
        {
            v.x = x;
            return v;
        }

        /// <summary>Moves the transform by dz along z in its parent's space.</summary>
        public static void addZ(this UnityEngine.Transform transform, float dz)
        {
            UnityEngine.Vector3 p = transform.localPosition;
            p.z += dz;
            transform.localPosition = p;
        }
    }
}
