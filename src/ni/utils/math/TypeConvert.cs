using System;
using System.Globalization;

namespace ni.utils.math
{
    /// <summary>
    ///     Reads a number from a value of any numeric type or from its text (variables and blackboard values are
    ///     held as boxed int, long or float).
    /// </summary>
    public static class TypeConvert
    {
        public static float asFloat(this object value)
        {
            if (value == null)
                return 0f;
            string text = value as string;
            return text != null ? NIMathUtils.ParseToFloat(text) : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Fractions are cut toward zero.</summary>
        public static int asInt(object value)
        {
            if (value == null)
                return 0;
            string text = value as string;
            int result;
            if (text != null)
                return NIMathUtils.TryParse(text, out result) ? result : (int)NIMathUtils.ParseToFloat(text);
            return (int)Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
