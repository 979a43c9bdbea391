/*
 * Holds one named text style (font, size, colour, outline, glow, underlay, face and spacing
 * settings), filled from a JSON object by unSerialize, while serialize writes nothing. Before
 * loading, the field initialisers give a style named System in white built-in Arial at size 24,
 * with every other colour white and the rest zero or false.
 */
using System;
using ni.serialization;
using ni.utils.str;
using Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EditorEvents
{
	public class TextStyle : ISerializable
	{
		public Str myName = Str.create("System");
		/// <summary>
		/// Runs LoadFont for every new TextStyle, so even a style that is about to be overwritten
		/// resolves a font.
		/// </summary>
		public Font myFont = LoadFont(Str.create("Arial"));
		public int mySize = 24;
		public Color myColor = Color.white;

		/// <summary>
		/// Any name other than Arial is looked up as a common resource under Fonts/. When that
		/// lookup finds nothing, or the name is Arial, Unity's built-in Arial.ttf is returned.
		/// Example: the name Title loads Fonts/Title if it exists, and Arial otherwise.
		/// </summary>
		public static Font LoadFont(Str name)
		{
			if (name.String != "Arial")
			{
				var otfont = GameContext.resourceManager.GetCommonResource<Font>(Str.create("Fonts/" + name.String));
				if (otfont != null)
					return otfont.GetObject();
			}
			return (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
		}

		public void serialize(JsonSerializer serializer)
		{
		}

		/// <summary>
		/// Overwrites every field from the JSON object. When their keys are absent, name and
		/// fontStyle fall back to an empty string and the outline, glow and underlay colours fall
		/// back to #FFFFFF. Numbers and flags use the serializer's own defaults.
		/// </summary>
		public void unSerialize(JsonSerializer serializer)
		{
			myName = Str.create(serializer.getString("name", ""));

			Str fontName = Str.create(serializer.getString("font"));
			// The font is resolved while loading, so a font name with no matching resource becomes
			// Arial without any error.
			myFont = LoadFont(fontName);

			mySize = serializer.getInt("fontSize");

			myFontStyle = SerializerHelper.fontStyleFromString(serializer.getString("fontStyle", ""));

			myColor = serializer.getString("color", "").fromHex();
			myOutlineColor = serializer.getString("outlineColor", "#FFFFFF").fromHex();
			myOutlineWidth = serializer.getFloat("outlineWidth");
			myOutlineSoftness = serializer.getFloat("outlineSoftness");

			myGlowEnable = serializer.getBool("glowEnable");
			myGlowColor = serializer.getString("glowColor", "#FFFFFF").fromHex();
			myGlowOffset = serializer.getFloat("glowOffset");
			myGlowInner = serializer.getFloat("glowInner");
			myGlowOuter = serializer.getFloat("glowOuter");
			myGlowPower = serializer.getFloat("glowPower");

			myUnderlayEnable = serializer.getBool("underlayEnable");
			myUnderlayColor = serializer.getString("underlayColor", "#FFFFFF").fromHex();
			myUnderlayOffsetX = serializer.getFloat("underlayOffsetX");
			myUnderlayOffsetY = serializer.getFloat("underlayOffsetY");
			myUnderlayDilate = serializer.getFloat("underlayDilate");
			myUnderlaySoftness = serializer.getFloat("underlaySoftness");
			myFaceDilate = serializer.getFloat("faceDilate");
			myFaceSoftness = serializer.getFloat("faceSoftness");

			myLineSpacing = serializer.getFloat("lineSpacing");
			myWordSpacing = serializer.getFloat("wordSpacing");
			myCharSpacing = serializer.getFloat("charSpacing");
		}

		/// <summary>
		/// These fields are still loaded by unSerialize even though they are declared after it.
		/// </summary>
		public Color myOutlineColor = Color.white;
		public FontStyle myFontStyle;
		public float myOutlineWidth;
		public float myOutlineSoftness;

		public bool myGlowEnable;
		public float myGlowOffset;
		public float myGlowInner;
		public float myGlowOuter;
		public float myGlowPower;
		public Color myGlowColor = Color.white;

		public bool myUnderlayEnable;
		public float myUnderlayOffsetX;
		public float myUnderlayOffsetY;
		public float myUnderlayDilate;
		public float myUnderlaySoftness;
		public float myFaceDilate;
		public float myFaceSoftness;
		public Color myUnderlayColor = Color.white;

		public float myLineSpacing;
		public float myWordSpacing;
		public float myCharSpacing;
	}
}
