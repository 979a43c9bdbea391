// Stands in for Unity's UnityEngine.TextAsset: a text or binary file's contents.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] myBytes;

        internal TextAsset(byte[] bytes) { myBytes = bytes; }

        public byte[] bytes => myBytes;
        /// <summary>The bytes as UTF-8, without a byte-order mark.</summary>
        public string text => new UTF8Encoding(false).GetString(myBytes).TrimStart('\uFEFF');
        public override string ToString() => text;
    }
}
