// Stands in for Unity's UnityEngine.AudioClip: a sound by name (nothing is decoded or heard).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
    }
}
