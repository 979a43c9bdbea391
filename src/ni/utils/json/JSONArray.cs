/*
 * Holds an ordered list of nodes, which may include nulls, and writes them as a JSON array, either
 * compact or one item per line.
 */
using System.Collections.Generic;
using System.Text;

namespace ni.utils.json
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> myItems = new List<JSONNode>();

        public int Count
        {
            get { return myItems.Count; }
        }

        /// <summary>The item at a position, null past the end.</summary>
        public JSONNode this[int index]
        {
            // Unlike Remove, which throws past the end, reading past the end returns null.
            get { return index >= 0 && index < myItems.Count ? myItems[index] : null; }
        }

        public void Add(JSONNode node)
        {
            myItems.Add(node);
        }

        /// <summary>Takes the item out and returns it.</summary>
        public JSONNode Remove(int index)
        {
            JSONNode node = myItems[index];
            myItems.RemoveAt(index);
            return node;
        }

        internal override void write(StringBuilder sb, string indent, string margin)
        {
            sb.Append('[');
            // Each nesting level adds one indent to the margin; for example, [1,2] with indent "
            // " is written as "[", "  1,", "  2", "]" on separate lines.
            string inner = indent == null ? null : margin + indent;
            for (int i = 0; i < myItems.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                if (indent != null)
                    sb.Append('\n').Append(inner);
                JSONObject.writeValue(sb, myItems[i], indent, inner);
            }
            // An empty array stays "[]" even when indented.
            if (indent != null && myItems.Count > 0)
                sb.Append('\n').Append(margin);
            sb.Append(']');
        }
    }
}
