/*
 * Saves and restores a RendererHolder's settings: collider alpha, HSBA colour, RGB tint, hue
 * changes, blending modes and tiling. serialize writes each value only when it differs from the
 * default that unSerialize uses for a missing key, so absent keys load back as defaults.
 * unSerialize applies every setting and then updates the shader.
 */
using System.Collections.Generic;
using App;
using EditorEvents;
using ni.animation;
using ni.serialization;
using UnityEngine;

namespace Editor
{
    public class RendererComponent : ComponentKey
    {
        public RendererHolder rendererHolder;

        public override void Reset()
        {
            rendererHolder = null;
        }

        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);
            // With no holder, only the base data is written, and unSerialize likewise skips every
            // renderer key.
            if (rendererHolder == null)
            {
                return;
            }

            if (!rendererHolder.useAlphaWithCollider)
            {
                serializer.add("useAlphaWithCollider", false);
            }

            // HSBA channels are stored as integers through NumericConversions; unSerialize turns
            // each one back with its own conversion.
            Vector4 hsba = rendererHolder.getHSBA();
            if (hsba.x != 0f)
            {
                serializer.add("hue", NumericConversions.RoundToInt(hsba.x));
            }

            if (hsba.y != 0f)
            {
                serializer.add("saturation", NumericConversions.FloatToPercentInt(hsba.y));
            }

            if (hsba.z != 0f)
            {
                serializer.add("lightness", NumericConversions.FloatToHundredthsInt(hsba.z));
            }

            if (hsba.w < 1f)
            {
                serializer.add("alpha", NumericConversions.FloatToCentsInt(hsba.w));
            }

            Vector4 rgbt = rendererHolder.getRGBT();
            if (rgbt.x != 1f)
            {
                serializer.add("redTint", rgbt.x);
            }

            if (rgbt.y != 1f)
            {
                serializer.add("greenTint", rgbt.y);
            }

            if (rgbt.z != 1f)
            {
                serializer.add("blueTint", rgbt.z);
            }

            if (rgbt.w != 0f)
            {
                serializer.add("alphaTint", rgbt.w);
            }

            List<HueChange> hueChanges = rendererHolder.getHueChangeList();
            if (hueChanges != null)
            {
                // The array is written whenever the list exists, even when it is empty.
                JsonSerializer.Array array = serializer.addArray("hueChanges", null);
                for (var i = 0; i < hueChanges.Count; i++)
                {
                    JsonSerializer serializer2 = array.addItem();
                    hueChanges[i].serialize(serializer2);
                }
            }

            if (rendererHolder.IsBlending)
            {
                serializer.add("isBlending", true);
            }

            // 5 and 1 are the defaults that unSerialize assumes, so only other modes are written.
            if (rendererHolder.SrcMode != 5)
            {
                serializer.add("srcMode", rendererHolder.SrcMode);
            }

            if (rendererHolder.DstMode != 1)
            {
                serializer.add("dstMode", rendererHolder.DstMode);
            }

            if (rendererHolder.isTiled())
            {
                // The tiling scales are written only while tiling is on, and a scale of 1 is left
                // out.
                serializer.add("useTiling", true);
                float tilingX = rendererHolder.getTilingScaleX();
                float tilingY = rendererHolder.getTilingScaleY();
                if (tilingX != 1f)
                {
                    serializer.add("tilingScaleX", tilingX);
                }

                if (tilingY != 1f)
                {
                    serializer.add("tilingScaleY", tilingY);
                }
            }
        }

        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);
            if (rendererHolder == null)
            {
                return;
            }

            bool useAlphaWithCollider = serializer.getBool("useAlphaWithCollider", true);
            rendererHolder.useAlphaWithCollider = useAlphaWithCollider;
            float hue = NumericConversions.IntToFloat(serializer.getInt("hue", 0));
            float saturation = NumericConversions.HundredthsToFloat(serializer.getInt("saturation", 0));
            float lightness = NumericConversions.CentsToFloat(serializer.getInt("lightness", 0));
            float alpha = NumericConversions.PercentToFloat(serializer.getInt("alpha", 100));
            // HSBA is set from the saved values, or from the defaults for missing keys, on every
            // load.
            rendererHolder.setHSBA(new Vector4(hue, saturation, lightness, alpha));
            float redTint = serializer.getFloat("redTint", 1);
            float greenTint = serializer.getFloat("greenTint", 1);
            float blueTint = serializer.getFloat("blueTint", 1);
            float alphaTint = serializer.getFloat("alphaTint", 0);
            rendererHolder.setRGBT(new Vector4(redTint, greenTint, blueTint, alphaTint));
            JsonSerializer.Array hueChanges = serializer.getArray("hueChanges");
            // Any existing hue changes are dropped first, so a load replaces them rather than
            // adding to them.
            rendererHolder.setHueChangeList(null);
            if (hueChanges != null && hueChanges.size() > 0)
            {
                for (var i = 0; i < hueChanges.size(); i++)
                {
                    JsonSerializer serializer2 = hueChanges.getItem(i);
                    var hueChange = new HueChange();
                    hueChange.unSerialize(serializer2);
                    rendererHolder.addHueChange(hueChange);
                }
            }

            rendererHolder.IsBlending = serializer.getBool("isBlending", false);
            rendererHolder.SrcMode = serializer.getInt("srcMode", 5);
            rendererHolder.DstMode = serializer.getInt("dstMode", 1);
            // When "useTiling" is absent or false, tiling is not applied and the holder's current
            // tiling is left as it is.
            if (serializer.getBool("useTiling", false))
            {
                float scaleX = serializer.getFloat("tilingScaleX", 1);
                float scaleY = serializer.getFloat("tilingScaleY", 1);
                rendererHolder.tiling(scaleX, scaleY);
            }

            // Called last, so the shader picks up every value set above.
            rendererHolder.updateShader();
        }

        public static readonly int index = ComponentMetaRegistry.Register(typeof(RendererComponent)).GetIndex();
    }
}
