// Stands in for Unity's UnityEngine.AudioClip: a sound by name, with its length read from its file (a WAV file's header;
// nothing is decoded or heard, so a file of another format has length 0).
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's AudioClip, this stub has no samples, channels, frequency or GetData.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Seconds.</summary>
        public float length { get; }

        /// <summary>The clip of a sound file: a WAV file lasts the size of its "data" chunk over the byte rate of its "fmt " chunk.</summary>
        internal static AudioClip fromFile(byte[] bytes, string name)
        {
            int byteRate = 0, dataSize = 0;
            bool wave = bytes.Length >= 12 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" && Encoding.ASCII.GetString(bytes, 8, 4) == "WAVE";
            for (int i = 12; wave && i + 8 <= bytes.Length;)
            {
                string chunk = Encoding.ASCII.GetString(bytes, i, 4);
                int size = BitConverter.ToInt32(bytes, i + 4);
                if (chunk == "fmt " && size >= 12)
                    byteRate = BitConverter.ToInt32(bytes, i + 16);
                else if (chunk == "data")
                    dataSize = size;
                i += 8 + size + (size & 1);
            }
            return new AudioClip(name, byteRate > 0 ? (float)dataSize / byteRate : 0f);
        }
    }
}
