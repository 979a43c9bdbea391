/*
 * Converts between RGB colours and hue, saturation, value with the six-sector hexcone model:
 * hsv2rgb picks a sector from the hue and blends two channels within it, and rgb2hsv reverses this
 * from the largest and smallest channel.
 */
using UnityEngine;

namespace ni.utils.color
{
    /// <summary>Conversions between RGB colours and hue, saturation, value (all 0..1).</summary>
    public static class ColorUtil
    {
        public static Color hsv2rgb(float hue, float saturation, float value)
        {
            // Subtracting the floor wraps any hue into [0, 1), so 1.25 and -0.75 both act as 0.25;
            // times six gives the sector and the fraction within it.
            float h = (hue - Mathf.Floor(hue)) * 6f;
            int sector = (int)h;
            float f = h - sector;
            float p = value * (1f - saturation);
            float q = value * (1f - saturation * f);
            float t = value * (1f - saturation * (1f - f));
            // Example: hue 0.5, saturation 1, value 1 gives h 3, sector 3, f 0, p 0, q 1, so (0,
            // 1, 1).
            switch (sector)
            {
                case 0: return new Color(value, t, p);
                case 1: return new Color(q, value, p);
                case 2: return new Color(p, value, t);
                case 3: return new Color(p, q, value);
                case 4: return new Color(t, p, value);
                default: return new Color(value, p, q);
            }
        }

        /// <summary>x hue, y saturation, z value.</summary>
        public static Vector3 rgb2hsv(Color color)
        {
            float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
            float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
            float delta = max - min;
            float hue = 0f;
            if (delta > 0f)
            {
                if (max == color.r)
                    hue = (color.g - color.b) / delta;
                else if (max == color.g)
                    hue = 2f + (color.b - color.r) / delta;
                else
                    hue = 4f + (color.r - color.g) / delta;
                hue /= 6f;
                // Example: (1, 0, 0.5) gives (0 - 0.5) / 1 = -0.5, then -0.083 after dividing by
                // six, wrapped to 0.917.
                if (hue < 0f)
                    hue += 1f;
            }
            // A black colour has max 0, so its saturation is set to 0 rather than divided by zero.
            return new Vector3(hue, max > 0f ? delta / max : 0f, max);
        }
    }
}
