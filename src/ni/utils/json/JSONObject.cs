/*
 * Keeps a key list for order and a dictionary for lookup; Add and Remove change both so they stay
 * in step. The writer follows the key list, so the output order is the order in which keys were
 * first added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ni.utils.json
{
    /// <summary>Keys with their values, written in the order the keys were first added.</summary>
    public class JSONObject : JSONNode
    {
        private readonly List<string> myKeys = new List<string>();
        private readonly Dictionary<string, JSONNode> myValues = new Dictionary<string, JSONNode>();

        /// <summary>The value at a position, null past the end.</summary>
        public JSONNode this[int index]
        {
            // Position lookups go through the key list, so index 0 is the earliest key still
            // present.
            get { return index >= 0 && index < myKeys.Count ? myValues[myKeys[index]] : null; }
        }

        /// <summary>The value of a key, null when the key is missing.</summary>
        public JSONNode this[string key]
        {
            get { return getValue(key); }
        }

        public JSONNode getValue(string key)
        {
            JSONNode node;
            // A key stored with a null value also returns null, but containsKey tells the two
            // cases apart.
            return myValues.TryGetValue(key, out node) ? node : null;
        }

        public bool containsKey(string key)
        {
            return myValues.ContainsKey(key);
        }

        /// <summary>Sets the key's value; a key already there keeps its place.</summary>
        public void Add(string key, JSONNode node)
        {
            if (!myValues.ContainsKey(key))
                myKeys.Add(key);
            myValues[key] = node;
        }

        public void Remove(string key)
        {
            // The list is changed only when the dictionary held the key; that removal scans the
            // key list.
            if (myValues.Remove(key))
                myKeys.Remove(key);
        }

        public IEnumerator getKeys()
        {
            // A non-generic enumerator over the live key list; changing the object while
            // enumerating makes the enumerator throw.
            return myKeys.GetEnumerator();
        }

        internal override void write(StringBuilder sb, string indent, string margin)
        {
            sb.Append('{');
            string inner = indent == null ? null : margin + indent;
            for (int i = 0; i < myKeys.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                if (indent != null)
                    sb.Append('\n').Append(inner);
                JSONString.writeString(sb, myKeys[i]);
                // Indented output puts a space after the colon, for example "a": 1.
                sb.Append(indent == null ? ":" : ": ");
                writeValue(sb, myValues[myKeys[i]], indent, inner);
            }
            if (indent != null && myKeys.Count > 0)
                sb.Append('\n').Append(margin);
            sb.Append('}');
        }

        /// <summary>
        /// Writes null entries of objects and arrays as the literal null.
        /// </summary>
        internal static void writeValue(StringBuilder sb, JSONNode node, string indent, string margin)
        {
            if (node == null)
                sb.Append("null");
            else
                node.write(sb, indent, margin);
        }
    }
}
