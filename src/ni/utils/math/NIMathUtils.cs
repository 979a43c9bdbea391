using System.Globalization;

namespace ni.utils.math
{
    public static class NIMathUtils
    {
        /// <summary>The integer written in a text, 0 when it holds none.</summary>
        public static int ParseToInt(string text)
        {
            int result;
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }
}
