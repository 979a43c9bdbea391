using System;
using System.Globalization;
using UnityEngine;

namespace ni.utils.str
{
    public static class StringUtils
    {
        /// <summary>A localization key is written between percent signs: "%key%".</summary>
        public static bool isValidLocalizationKey(string text) =>
            text != null && text.Length > 2 && text[0] == '%' && text[text.Length - 1] == '%';

        public static string asLocalizationKey(string name) => "%" + name + "%";

        public static string formatInt(int value) => value.ToString(CultureInfo.InvariantCulture);

        /// <summary>A number held as any numeric type or text, shown as a whole number.</summary>
        public static string formatAsInt(object value) => formatInt(math.TypeConvert.asInt(value));

        /// <summary>"MM:SS", minutes not wrapping at the hour.</summary>
        public static string millisecondsToMMSSTimeString(int milliseconds)
        {
            int seconds = Math.Max(milliseconds, 0) / 1000;
            return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }

        /// <summary>"HH:MM:SS".</summary>
        public static string millisecondsToTimeString(int milliseconds)
        {
            int seconds = Math.Max(milliseconds, 0) / 1000;
            return (seconds / 3600).ToString("00") + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }

        public static string replaceFirst(string text, string oldValue, string newValue)
        {
            int index = text.IndexOf(oldValue, StringComparison.Ordinal);
            return index < 0 ? text : text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
        }

        /// <summary>The number written from the index on ("armUp12", 5 gives 12), -1 when no digit is there.</summary>
        public static int readIntPostfix(string text, int startIndex)
        {
            int end = startIndex;
            while (end < text.Length && char.IsDigit(text[end]))
                end++;
            return end == startIndex ? -1 : int.Parse(text.Substring(startIndex, end - startIndex), CultureInfo.InvariantCulture);
        }

        /// <summary>"RRGGBBAA" in upper-case hex.</summary>
        public static string toHex(Color color)
        {
            return toByte(color.r).ToString("X2") + toByte(color.g).ToString("X2") + toByte(color.b).ToString("X2") + toByte(color.a).ToString("X2");
        }

        /// <summary>Reads "RRGGBB" or "RRGGBBAA", with or without a leading '#'; anything else gives white.</summary>
        public static Color fromHex(this string hex)
        {
            hex = hex.TrimStart('#');
            uint value;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return Color.white;
            if (hex.Length == 6)
                value = value << 8 | 0xFF;
            return new Color((value >> 24) / 255f, (value >> 16 & 0xFF) / 255f, (value >> 8 & 0xFF) / 255f, (value & 0xFF) / 255f);
        }

        private static int toByte(float channel) => (int)Math.Round(Mathf.Clamp01(channel) * 255f);
    }
}
