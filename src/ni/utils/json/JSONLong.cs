/*
 * Formats the number once with the invariant culture, so the text has no group separators and the
 * long cast parses it back exactly.
 */
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
    public class JSONLong : JSONNode
    {
        private readonly string myValue;

        public JSONLong(long value)
        {
            myValue = value.ToString(CultureInfo.InvariantCulture);
        }

        public override string Value
        {
            get { return myValue; }
        }

        internal override void write(StringBuilder sb, string indent, string margin)
        {
            sb.Append(myValue);
        }
    }
}
