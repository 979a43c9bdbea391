using System.Globalization;
using System.Text;

namespace ni.utils.json
{
    /// <summary>A number with a fraction; its text is the shortest one that reads back to the same value.</summary>
    public class JSONNumber : JSONNode
    {
        private readonly string myValue;

        public JSONNumber(float value)
        {
            myValue = value.ToString(CultureInfo.InvariantCulture);
        }

        public JSONNumber(double value)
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
