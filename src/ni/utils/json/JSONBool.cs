/*
 * A JSON true or false whose text form is what bool.Parse reads back.
 */
using System.Text;

namespace ni.utils.json
{
    public class JSONBool : JSONNode
    {
        private readonly bool myValue;

        public JSONBool(bool value)
        {
            myValue = value;
        }

        public override string Value
        {
            get { return myValue ? "true" : "false"; }
        }

        internal override void write(StringBuilder sb, string indent, string margin)
        {
            sb.Append(Value);
        }
    }
}
