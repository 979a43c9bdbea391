// Stands in for Unity's UnityEngine.AudioSource: what would play, and whether it was started; nothing is heard, but a
// playing clip's time goes on by the player loop's frame time (unless all sound is paused) until its clip's end, where
// it stops, or starts again if looped.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's AudioSource, this stub has no pitch, mute or PlayOneShot.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> myPlaying = new List<AudioSource>();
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
            setPlaying(true);
            myPaused = false;
        }

        public void Stop()
        {
            setPlaying(false);
            myPaused = false;
            time = 0f;
        }

        public void Pause()
        {
            myPaused = isPlaying || myPaused;
            setPlaying(false);
        }

        public void UnPause()
        {
            setPlaying(isPlaying || myPaused);
            myPaused = false;
        }

        private void setPlaying(bool playing)
        {
            isPlaying = playing;
            myPlaying.Remove(this);
            if (playing)
                myPlaying.Add(this);
        }

        /// <summary>A frame: the sources playing a clip go on by its time.</summary>
        internal static void advance(float deltaTime)
        {
            myPlaying.RemoveAll(source => !source);
            if (AudioListener.pause)
                return;
            foreach (AudioSource source in myPlaying.ToArray())
            {
                if (source.clip == null)
                    continue;
                source.time += deltaTime;
                if (source.time < source.clip.length)
                    continue;
                if (source.loop && source.clip.length > 0f)
                    source.time %= source.clip.length;
                else
                    source.Stop();
            }
        }
    }
}
