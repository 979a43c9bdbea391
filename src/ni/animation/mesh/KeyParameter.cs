/*
 * Defines the tween values that a composite's key frame gives one part, in two kinds: transform
 * (position, scale, turn) and colour (HSBA, RGB tint, blending, hue changes). Every value is a
 * nullable float. A key absent from the JSON stays null, is not written back, and leaves the
 * part's current value untouched when applied. create picks the kind by looking for any transform
 * key, then unSerialize fills it. apply reads the part's present values and writes each
 * interpolated value back, using the next key frame's parameter of the same type as the end point.
 */
using System.Collections.Generic;
using ni.game.based;
using ni.serialization;
using UnityEngine;

namespace ni.animation.mesh
{
    /// <summary>
    ///     Values a key frame gives a part of a composite; between two key frames a part moves from the values
    ///     of the first to those of the next. A value left unset leaves the part's own.
    /// </summary>
    public abstract class KeyParameter
    {
        public abstract void serialize(JsonSerializer serializer);

        /// <summary>Gives the part this key's values, taken <paramref name="t"/> of the way to those of <paramref name="next"/>.</summary>
        public abstract void apply(BaseObject part, KeyParameter next, float t);

        /// <summary>Reads one tween item of a key frame.</summary>
        public static KeyParameter create(JsonSerializer serializer)
        {
            // An item with none of the transform keys becomes a colour parameter, even if it has
            // no colour keys at all.
            KeyParameter parameter = TransformParameter.isTransform(serializer) ? (KeyParameter)new TransformParameter() : new ColorParameter();
            parameter.unSerialize(serializer);
            return parameter;
        }

        protected abstract void unSerialize(JsonSerializer serializer);

        /// <summary>
        /// Returns null rather than zero for an absent key, so an unset value can be told apart
        /// from an explicit 0.
        /// </summary>
        protected static float? read(JsonSerializer serializer, string key)
        {
            return serializer.hasKey(key) ? serializer.getFloat(key) : (float?)null;
        }

        /// <summary>
        /// Null values are skipped, so serialize writes back only the keys that were read or set.
        /// </summary>
        protected static void write(JsonSerializer serializer, string key, float? value)
        {
            if (value.HasValue)
            {
                serializer.add(key, value.Value);
            }
        }

        /// <summary>The value between this key's and the next's; the part's current one when this key leaves it unset.</summary>
        protected static float lerp(float? value, float? nextValue, float t, float current)
        {
            // An unset value keeps the part's current one, even when the next key sets that value.
            if (!value.HasValue)
            {
                return current;
            }
            // Example: value 10, next 20, t 0.25 gives 12.5. Value 10 with no next value gives 10
            // for any t.
            return nextValue.HasValue ? Mathf.Lerp(value.Value, nextValue.Value, t) : value.Value;
        }

        /// <summary>Place, scale and turn of the part (Angle turns in its plane, XZAngle around its vertical axis).</summary>
        public class TransformParameter : KeyParameter
        {
            /// <summary>
            /// Any one of these keys makes create treat an item as a transform. The names must
            /// match the keys used by serialize and unSerialize.
            /// </summary>
            private static readonly string[] myKeys = { "x", "y", "z", "scaleX", "scaleY", "angle", "xzAngle" };

            public float? X;
            public float? Y;
            public float? Z;
            public float? ScaleX;
            public float? ScaleY;
            public float? Angle;
            public float? XZAngle;

            internal static bool isTransform(JsonSerializer serializer)
            {
                for (int i = 0; i < myKeys.Length; i++)
                {
                    if (serializer.hasKey(myKeys[i]))
                    {
                        return true;
                    }
                }
                return false;
            }

            public override void serialize(JsonSerializer serializer)
            {
                write(serializer, "x", X);
                write(serializer, "y", Y);
                write(serializer, "z", Z);
                write(serializer, "scaleX", ScaleX);
                write(serializer, "scaleY", ScaleY);
                write(serializer, "angle", Angle);
                write(serializer, "xzAngle", XZAngle);
            }

            protected override void unSerialize(JsonSerializer serializer)
            {
                X = read(serializer, "x");
                Y = read(serializer, "y");
                Z = read(serializer, "z");
                ScaleX = read(serializer, "scaleX");
                ScaleY = read(serializer, "scaleY");
                Angle = read(serializer, "angle");
                XZAngle = read(serializer, "xzAngle");
            }

            public override void apply(BaseObject part, KeyParameter next, float t)
            {
                // With no matching next parameter the key interpolates toward itself, so its
                // values hold steady for any t.
                TransformParameter n = next as TransformParameter ?? this;
                Transform transform = part.transform;
                // Current values are read first because each unset field falls back to them.
                Vector3 position = transform.localPosition;
                Vector3 scale = transform.localScale;
                Vector3 angles = transform.localEulerAngles;
                transform.localPosition = new Vector3(lerp(X, n.X, t, position.x), lerp(Y, n.Y, t, position.y), lerp(Z, n.Z, t, position.z));
                // Scale z is never tweened and keeps its current value.
                transform.localScale = new Vector3(lerp(ScaleX, n.ScaleX, t, scale.x), lerp(ScaleY, n.ScaleY, t, scale.y), scale.z);
                // Angle drives the z Euler angle and XZAngle the y Euler angle, while x is kept.
                // The interpolation is plain numeric on the stored degrees.
                transform.localEulerAngles = new Vector3(angles.x, lerp(XZAngle, n.XZAngle, t, angles.y), lerp(Angle, n.Angle, t, angles.z));
            }
        }

        /// <summary>Colouring of the part: hue (degrees), saturation and brightness (percent), alpha, tint and blending.</summary>
        public class ColorParameter : KeyParameter
        {
            public float? Hue;
            public float? Saturation;
            public float? Brightness;
            public float? Alpha;
            public float? RedTint;
            public float? GreenTint;
            public float? BlueTint;
            public float? Tint;
            public bool IsBlending;
            public List<HueChange> HueChangeList;

            public override void serialize(JsonSerializer serializer)
            {
                write(serializer, "hue", Hue);
                write(serializer, "saturation", Saturation);
                write(serializer, "brightness", Brightness);
                write(serializer, "alpha", Alpha);
                write(serializer, "redTint", RedTint);
                write(serializer, "greenTint", GreenTint);
                write(serializer, "blueTint", BlueTint);
                write(serializer, "tint", Tint);
                if (IsBlending)
                {
                    serializer.add("isBlending", true);
                }
                if (HueChangeList != null)
                {
                    JsonSerializer.Array hueChanges = serializer.addArray("hueChanges");
                    for (int i = 0; i < HueChangeList.Count; i++)
                    {
                        HueChangeList[i].serialize(hueChanges.addItem());
                    }
                }
            }

            protected override void unSerialize(JsonSerializer serializer)
            {
                Hue = read(serializer, "hue");
                Saturation = read(serializer, "saturation");
                Brightness = read(serializer, "brightness");
                Alpha = read(serializer, "alpha");
                RedTint = read(serializer, "redTint");
                GreenTint = read(serializer, "greenTint");
                BlueTint = read(serializer, "blueTint");
                Tint = read(serializer, "tint");
                // A missing "isBlending" key reads as false. Since serialize writes the key only
                // when true, a false value round-trips as absent.
                IsBlending = serializer.getBool("isBlending");
                JsonSerializer.Array hueChanges = serializer.getArray("hueChanges");
                // HueChangeList stays null without a hueChanges array, so apply leaves the
                // renderer's list alone. An empty array gives an empty list, which apply does pass
                // on.
                if (hueChanges != null)
                {
                    HueChangeList = new List<HueChange>();
                    for (int i = 0; i < hueChanges.size(); i++)
                    {
                        HueChange hueChange = new HueChange();
                        hueChange.unSerialize(hueChanges.getItem(i));
                        HueChangeList.Add(hueChange);
                    }
                }
            }

            public override void apply(BaseObject part, KeyParameter next, float t)
            {
                // As with transforms, a missing next colour parameter makes the key hold its own
                // values.
                ColorParameter n = next as ColorParameter ?? this;
                RendererHolder holder = part.rendererHolder;
                Vector4 hsba = holder.getHSBA();
                Vector4 rgbt = holder.getRGBT();
                // Saturation and brightness are kept in percent while the renderer holds
                // fractions. The current value is scaled by 100 for the fallback and the result
                // divided by 100. For example, Saturation 50 toward 100 at t 0.5 sets 0.75. Hue
                // and alpha pass through unscaled.
                holder.setHSBA(new Vector4(lerp(Hue, n.Hue, t, hsba.x), lerp(Saturation, n.Saturation, t, hsba.y * 100f) / 100f,
                    lerp(Brightness, n.Brightness, t, hsba.z * 100f) / 100f, lerp(Alpha, n.Alpha, t, hsba.w)));
                // Tint channels are interpolated in the renderer's own units, with no scaling.
                holder.setRGBT(new Vector4(lerp(RedTint, n.RedTint, t, rgbt.x), lerp(GreenTint, n.GreenTint, t, rgbt.y),
                    lerp(BlueTint, n.BlueTint, t, rgbt.z), lerp(Tint, n.Tint, t, rgbt.w)));
                // Blending is only ever switched on here, never cleared.
                if (IsBlending)
                {
                    holder.IsBlending = true;
                }
                if (HueChangeList != null)
                {
                    // The list is handed over as is; hue changes are not interpolated toward the
                    // next key's.
                    holder.setHueChangeList(HueChangeList);
                }
                // Runs after every setter above, so the shader update sees all of this key's
                // values together.
                holder.updateShader();
            }
        }
    }
}
