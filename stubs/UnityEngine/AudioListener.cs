// Stands in for Unity's UnityEngine.AudioListener: whether all sound is paused and its volume, held (nothing is heard).
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's AudioListener, this is static and cannot be added as a component.
    /// </summary>
    public static class AudioListener
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1f;
    }
}
