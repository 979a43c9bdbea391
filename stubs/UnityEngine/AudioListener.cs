// Stands in for Unity's UnityEngine.AudioListener: whether all sound is paused, held (nothing is heard).
namespace UnityEngine
{
    public static class AudioListener
    {
        public static bool pause { get; set; }
    }
}
