/*
 * Wraps a string and writes it as a quoted JSON string, escaping only what the parser's readString
 * needs to read it back unchanged.
 */
using System.Text;

namespace ni.utils.json
{
    public class JSONString : JSONNode
    {
        private readonly string myValue;

        public JSONString(string value)
        {
            myValue = value;
        }

        public override string Value
        {
            get { return myValue; }
        }

        internal override void write(StringBuilder sb, string indent, string margin)
        {
            writeString(sb, myValue);
        }

        internal static void writeString(StringBuilder sb, string text)
        {
            sb.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
