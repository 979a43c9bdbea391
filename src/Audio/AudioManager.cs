using EditorEvents2;
using ni.utils.str;
using Tweening;
using UnityEngine;

namespace Audio
{
    /// <summary>
    ///     Plays the sounds of the sound registry by name, each on an AudioSource of its own (on a child object named
    ///     after the sound), and one piece of music at a time on the music source.
    /// </summary>
    public class AudioManager
    {
        /// <summary>
        /// Every source is a child of myRoot, the music source included.
        /// </summary>
        private readonly SoundRegistry myRegistry = new SoundRegistry();
        private GameObject myRoot;
        private AudioSource myMusic;
        private Str myMusicName = Str.Empty;
        private string myMusicPath = string.Empty;
        private bool myMusicPaused;

        /// <summary>Reads the sound registry; sounds play from then on.</summary>
        public void startAllSounds()
        {
            myRegistry.Load();
        }

        /// <summary>
        ///     Plays one of the sound's files (or silence, as often as the registry says) and gives its source; null when
        ///     nothing plays, also when sameCountLimit (if above 0) copies of the sound are playing already.
        /// </summary>
        public AudioSource playSound(string name, bool loop = false, int sameCountLimit = -1, bool is3D = false)
        {
            Str file;
            SoundEntry entry = myRegistry.Pick(Str.create(name), out file);
            // A sameCountLimit of 0 or below means no limit. The count goes by child name, so it
            // covers the sources last used for this sound.
            if (entry == null || sameCountLimit > 0 && countPlaying(name) >= sameCountLimit)
            {
                return null;
            }
            ResourceHandle<AudioClip> clip = GameContext.resourceManager.GetResource<AudioClip>(file);
            if (clip == null)
            {
                return null;
            }
            // An idle source is reused and renamed to this sound.
            AudioSource source = getFreeSource(name);
            source.clip = clip.GetObject();
            source.loop = loop;
            source.volume = entry.myVolume;
            // 1 is fully 3D, 0 fully 2D.
            source.spatialBlend = is3D ? 1f : 0f;
            source.Play();
            return source;
        }

        /// <summary>Plays the music file of the given name from a resource folder, in place of the music playing.</summary>
        public void playSound(Str name, bool loop, string folder)
        {
            // getMusic creates the source if needed; the lines after it use myMusic directly.
            getMusic().Stop();
            // A missing resource leaves no clip. Play then plays nothing, and isSoundEnded stays
            // false.
            myMusic.clip = GameContext.resourceManager.GetResource<AudioClip>(Str.create(folder + "/" + name))?.GetObject();
            myMusic.loop = loop;
            myMusicName = name;
            myMusicPath = folder;
            myMusicPaused = false;
            myMusic.Play();
        }

        public Str getSoundName()
        {
            return myMusicName;
        }

        public string getSoundPath()
        {
            return myMusicPath;
        }

        public void setPause(bool pause)
        {
            myMusicPaused = pause;
            if (pause)
            {
                getMusic().Pause();
            }
            else
            {
                getMusic().UnPause();
            }
        }

        /// <summary>The music's playing position in seconds.</summary>
        public float getTime()
        {
            return getMusic().time;
        }

        /// <summary>The music's playing position from 0 (start) to 1 (end).</summary>
        public float getSongPosition()
        {
            AudioClip clip = getMusic().clip;
            // The length check avoids dividing by zero. Example: 30 s into a 120 s clip gives
            // 0.25.
            return clip != null && clip.length > 0f ? myMusic.time / clip.length : 0f;
        }

        public void setSongPosition(float position)
        {
            AudioClip clip = getMusic().clip;
            if (clip != null)
            {
                // Example: 0.5 on a 120 s clip seeks to 60 s.
                myMusic.time = position * clip.length;
            }
        }

        /// <summary>Whether the music has stopped by itself (it was neither paused nor is it playing).</summary>
        public bool isSoundEnded()
        {
            return getMusic().clip != null && !myMusic.isPlaying && !myMusicPaused;
        }

        /// <summary>
        /// Stopping leaves myMusicPaused unchanged. After a stop, isSoundEnded is true only if the
        /// music was not paused before.
        /// </summary>
        public void stopSoundSource1(bool pause)
        {
            if (pause)
            {
                setPause(true);
            }
            else
            {
                getMusic().Stop();
            }
        }

        /// <summary>Plays the music again from its start.</summary>
        public void startSoundSource1()
        {
            myMusicPaused = false;
            getMusic().Play();
        }

        public void stopAudioSource(AudioSource source)
        {
            source.Stop();
        }

        public void stopAll()
        {
            // The music stops as well, being one of the children.
            if (myRoot != null)
            {
                foreach (AudioSource source in myRoot.GetComponentsInChildren<AudioSource>())
                {
                    source.Stop();
                }
            }
        }

        /// <summary>Pauses or resumes every sound, the music too.</summary>
        public void _sys_setPauseAllSounds(bool pause)
        {
            // AudioListener.pause is global in Unity and reaches every source in the scene, not
            // only this manager's.
            AudioListener.pause = pause;
        }

        /// <summary>Lets go of all sources; later sounds make new ones.</summary>
        public void destroy()
        {
            if (myRoot != null)
            {
                // Unity destroys the object at the end of the frame, together with all its child
                // sources.
                Object.Destroy(myRoot);
            }
            myRoot = null;
            myMusic = null;
            myMusicName = Str.Empty;
            myMusicPath = string.Empty;
        }

        private int countPlaying(string name)
        {
            int count = 0;
            if (myRoot != null)
            {
                for (int i = 0; i < myRoot.transform.childCount; i++)
                {
                    Transform child = myRoot.transform.GetChild(i);
                    if (child.name == name && child.GetComponent<AudioSource>().isPlaying)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>A sound source that plays nothing now, named after the sound.</summary>
        private AudioSource getFreeSource(string name)
        {
            // getRoot in the condition makes sure myRoot exists for the body and after the loop.
            // The music source is never handed out, even when idle.
            for (int i = 0; i < getRoot().transform.childCount; i++)
            {
                Transform child = myRoot.transform.GetChild(i);
                AudioSource source = child.GetComponent<AudioSource>();
                if (source != myMusic && !source.isPlaying)
                {
                    child.name = name;
                    return source;
                }
            }
            GameObject sound = new GameObject(name);
            sound.transform.SetParent(myRoot.transform);
            return sound.AddComponent<AudioSource>();
        }

        private AudioSource getMusic()
        {
            if (myMusic == null)
            {
                GameObject music = new GameObject("Music");
                music.transform.SetParent(getRoot().transform);
                myMusic = music.AddComponent<AudioSource>();
            }
            return myMusic;
        }

        private GameObject getRoot()
        {
            if (myRoot == null)
            {
                myRoot = new GameObject("AudioManager");
            }
            return myRoot;
        }
    }
}
