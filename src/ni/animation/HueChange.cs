/*
 * Stores one recolouring rule as two four-component vectors and an on/off flag. It round-trips
 * them through a JsonSerializer as flat keys: range0 to range3, color0 to color3, and active.
 */
using ni.serialization;
using UnityEngine;

namespace ni.animation
{
    /// <summary>A hue range of a picture that the shader recolours: the range and the colour put in its place.</summary>
    public class HueChange
    {
        public Vector4 myHueRange;
        public Vector4 myHueRangeColors;
        public bool myIsActive = true;

        public HueChange()
        {
        }

        public HueChange(Vector4 hueRange, Vector4 hueRangeColors, bool isActive)
        {
            myHueRange = hueRange;
            myHueRangeColors = hueRangeColors;
            myIsActive = isActive;
        }

        public void serialize(JsonSerializer serializer)
        {
            // Each vector component gets its own key. For example, myHueRange.z is written under
            // "range2" and myHueRangeColors.z under "color2".
            for (int i = 0; i < 4; i++)
            {
                serializer.add("range" + i, myHueRange[i]);
                serializer.add("color" + i, myHueRangeColors[i]);
            }
            serializer.add("active", myIsActive);
        }

        public void unSerialize(JsonSerializer serializer)
        {
            for (int i = 0; i < 4; i++)
            {
                // Indexing the Vector4 fields writes their components in place, so an existing
                // instance can be refilled.
                myHueRange[i] = serializer.getFloat("range" + i);
                myHueRangeColors[i] = serializer.getFloat("color" + i);
            }
            // A missing "active" key reads as true, which matches the field's default.
            myIsActive = serializer.getBool("active", true);
        }
    }
}
