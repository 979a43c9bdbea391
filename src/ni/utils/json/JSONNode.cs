using System.Globalization;
using System.Text;

namespace ni.utils.json
{
    /// <summary>
    ///     A JSON value. Leaves hold their text in Value and convert from it; objects and arrays have no Value.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual string Value
        {
            get { return null; }
        }

        /// <summary>Writes the node as JSON; with an indent, one item a line, nested levels indented.</summary>
        public StringBuilder ToString(StringBuilder sb, string indent = null)
        {
            write(sb, indent, "");
            return sb;
        }

        internal abstract void write(StringBuilder sb, string indent, string margin);

        public static explicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static explicit operator double(JSONNode node)
        {
            return double.Parse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static explicit operator float(JSONNode node)
        {
            return float.Parse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static explicit operator long(JSONNode node)
        {
            long result;
            return long.TryParse(node.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (long)(double)node;
        }

        public static explicit operator int(JSONNode node)
        {
            return (int)(long)node;
        }

        public static explicit operator bool(JSONNode node)
        {
            return bool.Parse(node.Value);
        }
    }
}
