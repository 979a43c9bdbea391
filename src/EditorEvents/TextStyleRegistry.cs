/*
 * Maps style names to TextStyle objects loaded from a fontStyles JSON array. A System entry is
 * created in the constructor and is never removed, so lookups always have a fallback.
 */
using System.Collections.Generic;
using ni.serialization;
using ni.utils.str;
using Object = UnityEngine.Object;

namespace EditorEvents
{
	public class TextStyleRegistry : ISerializable
	{
		private readonly Dictionary<Str, TextStyle> myFontStyles = new Dictionary<Str, TextStyle> ();
		
		public TextStyleRegistry()
		{
			myFontStyles.Add (Str.create ("System"), new TextStyle ());
		}

		/// <summary>
		/// Copies the dictionary keys into plain strings in the dictionary's enumeration order,
		/// without sorting them.
		/// </summary>
		public string[] GetFontStyleNames()
		{
			Str[] arr = new Str[myFontStyles.Count];
			myFontStyles.Keys.CopyTo(arr, 0);
			string[] stylesStrArr = new string[myFontStyles.Count];
			for (int i = 0; i < arr.Length; i++)
			{
				stylesStrArr[i] = arr[i].String;
			}
			return stylesStrArr;
		}
		
		/// <summary>
		/// An unknown name returns the System style instead of null.
		/// </summary>
		public TextStyle GetFontStyle(Str fontStyle)
		{
			TextStyle style;
			myFontStyles.TryGetValue(fontStyle, out style);
			if (style == null)
			{
				return myFontStyles[Str.create ("System")];
			}
			return style;
		}

		public void serialize(JsonSerializer serializer)
		{
		}

		public void unSerialize(JsonSerializer serializer)
		{
			JsonSerializer.Array array = serializer.getArray("fontStyles");
			if (array != null)
			{
				for (int i = 0; i < array.size(); i++)
				{
					JsonSerializer subSerializer = array.getItem(i);
					TextStyle fontStyle = new TextStyle();
					fontStyle.unSerialize(subSerializer);
					// Assigns through the indexer rather than Add, so a later style with the same
					// name, including System, replaces the earlier one instead of throwing.
					myFontStyles[fontStyle.myName] = fontStyle;
				}
			}
		}
	}
}
