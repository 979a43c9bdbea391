// Stands in for Unity's UnityEngine.AudioSource: what would play, and whether it was started; nothing is heard,
// so a clip plays from Play until Stop (or Pause), and its time stays where it was set.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private bool myPaused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        /// <summary>0 for a sound heard the same everywhere (2D), 1 for one placed in the scene (3D).</summary>
        public float spatialBlend { get; set; }
        /// <summary>The playing position in seconds.</summary>
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            myPaused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            myPaused = false;
            time = 0f;
        }

        public void Pause()
        {
            myPaused = isPlaying || myPaused;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = isPlaying || myPaused;
            myPaused = false;
        }
    }
}
