// Stands in for Unity's UnityEngine.AudioClip: a sound by name (nothing is decoded or heard, so its length is 0).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }

        public float length => 0f;
    }
}
