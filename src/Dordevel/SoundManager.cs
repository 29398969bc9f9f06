/*
 * Plays music and pooled sound effects through one persistent SoundManager and stores volume
 * settings in PlayerPrefs. The first instance to wake builds a looping music source and twenty
 * inactive effect sources, then GenerateManager registers it and applies the saved volumes; any
 * later instance destroys itself. Every effect overload resolves names or random picks down to one
 * of two clip-based Play methods, which take a source from GetSource, set it up as 2D or 3D and
 * start it. Non-looping sources deactivate themselves after their clip, and that is what frees
 * them for reuse.
 */
using Data;
using DG.Tweening;
using UnityEngine;

namespace Dordevel
{
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager instance = null;

        public ListIteratorBehaivor<AudioSource> Sources;
        public AudioSource MusicSource;

        /// <summary>
        /// Cached volume values; they read 0 until GenerateManager has loaded the saved levels.
        /// </summary>
        private static float _soundVolume;
        private static float _musicVolume;

        private void Awake()
        {
            // Only the first instance survives; it is kept across scene loads below.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            MusicSource = new GameObject("MusicSource").AddComponent<AudioSource>();
            MusicSource.transform.parent = transform;
            MusicSource.playOnAwake = false;
            MusicSource.loop = true;

            Sources = new ListIteratorBehaivor<AudioSource>();
            // The pool starts with 20 inactive sources; a source counts as free while it is
            // inactive, as GetSource checks.
            for (int i = 0; i < 20; i++)
            {
                AudioSource source = new GameObject("AudioSource" + i).AddComponent<AudioSource>();
                source.transform.parent = transform;
                source.playOnAwake = false;
                source.gameObject.SetActive(false);
                // These distances only matter for 3D playback, which the positional Play overloads
                // use.
                source.minDistance = 10;
                source.maxDistance = 1000;
                Sources.list.Add(source);
            }

            // Runs after the sources exist, because SetMusicLevel and SetSoundLevel skip their
            // work while MusicSource or Sources is null.
            GenerateManager();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Resolves instance by searching the scene and creates a new SoundManager object only when
        /// none exists, then reloads both saved volumes (default 1) and applies them, which also
        /// writes them back to PlayerPrefs.
        /// </summary>
        public static void GenerateManager()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();
                if (instance == null)
                {
                    instance = new GameObject {name = "SoundManager"}.AddComponent<SoundManager>();
                }
            }

            _soundVolume = PlayerPrefs.GetFloat("soundLevel", 1);
            _musicVolume = PlayerPrefs.GetFloat("musicLevel", 1);

            SetMusicLevel(_musicVolume);
            SetSoundLevel(_soundVolume);
        }

        /// <summary>
        /// Takes the pool's next source. If it is still active and enabled, meaning its clip is
        /// playing or awaiting deactivation, a new source is created with the saved sound volume
        /// and added to the pool, so the pool grows rather than cutting off a sound.
        /// </summary>
        private static AudioSource GetSource()
        {
            if (instance == null)
            {
                GenerateManager();
            }

            if (instance != null)
            {
                AudioSource source = instance.Sources.next;
                if (source.isActiveAndEnabled)
                {
                    AudioSource newsource =
                        new GameObject("AudioSource" + instance.Sources.count).AddComponent<AudioSource>();
                    newsource.transform.parent = instance.transform;
                    newsource.playOnAwake = false;
                    newsource.volume = PlayerPrefs.GetFloat("soundLevel", 1);
                    newsource.minDistance = 10;
                    newsource.maxDistance = 1000;
                    instance.Sources.list.Add(newsource);
                    source = newsource;
                }

                return source;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the manager on demand and returns quietly if none could be made.
        /// </summary>
        public static void StopMusic()
        {
            if (instance == null)
            {
                GenerateManager();
            }

            if (instance == null)
            {
                return;
            }

            instance.MusicSource.Stop();
        }

        /// <summary>
        /// Replaces the clip on the single looping music source, so only one track plays at a time.
        /// </summary>
        public static void PlayMusic(string name)
        {
            if (instance == null)
            {
                GenerateManager();
            }

            if (instance == null)
            {
                return;
            }

            instance.MusicSource.clip = SoundList.GetSound(name);
            instance.MusicSource.Play();
        }

        public static AudioSource Play(AudioClip sound, bool loop = false)
        {
            AudioSource source = GetSource();

            if (source == null)
                return null;

            // A spatialBlend of 0 plays fully 2D and ignores position.
            source.spatialBlend = 0;
            source.loop = loop;
            source.clip = sound;
            if (!loop)
            {
                // Deactivating the source 0.1 s after the clip length returns it to the free pool;
                // looping sources get no such call and stay taken until the caller deactivates
                // them. This is a DOTween call, so DOTween.KillAll, as run during scene loads,
                // cancels it too.
                DOVirtual.DelayedCall(source.clip.length + 0.1f, () => source.gameObject.SetActive(false));
            }

            // Activated before Play because an inactive AudioSource cannot play.
            source.gameObject.SetActive(true);
            source.Play();

            return source;
        }

        /// <summary>
        /// A missing clip logs a warning and returns null, so callers must handle a null source.
        /// </summary>
        public static AudioSource Play(string name, bool loop = false)
        {
            AudioClip sound = SoundList.GetSound(name);

            if (sound == null)
            {
                Debug.LogWarning("Sound " + name + " doesn't exist");
                return null;
            }

            return Play(sound, loop);
        }

        public static AudioSource Play(AudioClip sound, Vector3 position, bool loop = false)
        {
            AudioSource source = GetSource();

            if (source == null)
                return null;

            source.transform.position = position;
            // A spatialBlend of 1 makes the source fully 3D, attenuated between the min distance
            // of 10 and max of 1000 set at creation.
            source.spatialBlend = 1;
            source.loop = loop;
            source.clip = sound;
            if (!loop)
            {
                DOVirtual.DelayedCall(source.clip.length + 0.1f, () => source.gameObject.SetActive(false));
            }

            source.gameObject.SetActive(true);
            source.Play();

            return source;
        }

        public static AudioSource Play(string name, Vector3 position, bool loop = false)
        {
            AudioClip sound = SoundList.GetSound(name);

            if (sound == null)
            {
                Debug.LogWarning("Sound " + name + " doesn't exist");
                return null;
            }

            return Play(sound, position, loop);
        }

        /// <summary>
        /// Stored and saved only when the music source exists; the source plays at a third of the
        /// setting, so 1 gives 0.33.
        /// </summary>
        public static void SetMusicLevel(float value)
        {
            if (instance != null && instance.MusicSource != null)
            {
                _musicVolume = value;
                PlayerPrefs.SetFloat("musicLevel", value);
                instance.MusicSource.volume = value * 0.33f;
            }
        }

        /// <summary>
        /// Sets the volume of the pooled sources up to Sources.count and saves it, like music.
        /// </summary>
        public static void SetSoundLevel(float value)
        {
            if (instance != null && instance.Sources != null)
            {
                _soundVolume = value;
                PlayerPrefs.SetFloat("soundLevel", value);
                for (int i = 0; i < instance.Sources.count; i++)
                {
                    instance.Sources.list[i].volume = value;
                }
            }
        }

        /// <summary>
        /// Returns the cached value, not the PlayerPrefs entry.
        /// </summary>
        public static float GetMusicLevel()
        {
            return _musicVolume;
        }

        public static float GetSoundLevel()
        {
            return _soundVolume;
        }

        /// <summary>
        /// Null or empty arrays return null; otherwise one entry is picked uniformly, since the
        /// upper bound of Random.Range is exclusive.
        /// </summary>
        public static AudioSource Play(SoundName[] soundNames, Vector3 position, bool loop = false)
        {
            if (soundNames == null || soundNames.Length < 1)
            {
                return null;
            }

            if (soundNames.Length == 1)
            {
                return Play(soundNames[0].Name, position, loop);
            }

            return Play(soundNames[Random.Range(0, soundNames.Length)].Name, position, loop);
        }

        public static AudioSource Play(AudioClip[] sounds, Vector3 position, bool loop = false)
        {
            if (sounds == null || sounds.Length < 1)
            {
                return null;
            }

            if (sounds.Length == 1)
            {
                return Play(sounds[0], position, loop);
            }

            return Play(sounds[Random.Range(0, sounds.Length)], position, loop);
        }

        public static AudioSource Play(SoundName soundName, Vector3 position, bool loop = false)
        {
            return Play(soundName.Name, position, loop);
        }

        /// <summary>
        /// Same random pick as the positional overload, but played as 2D.
        /// </summary>
        public static AudioSource Play(SoundName[] soundNames, bool loop = false)
        {
            if (soundNames == null || soundNames.Length < 1)
            {
                return null;
            }

            if (soundNames.Length == 1)
            {
                return Play(soundNames[0].Name, loop);
            }

            return Play(soundNames[Random.Range(0, soundNames.Length)].Name, loop);
        }

        public static AudioSource Play(AudioClip[] sounds, bool loop = false)
        {
            if (sounds == null || sounds.Length < 1)
            {
                return null;
            }

            if (sounds.Length == 1)
            {
                return Play(sounds[0], loop);
            }

            return Play(sounds[Random.Range(0, sounds.Length)], loop);
        }

        public static AudioSource Play(SoundName soundName, bool loop = false)
        {
            return Play(soundName.Name, loop);
        }

        public static void PlayMusic(SoundName name)
        {
            PlayMusic(name.Name);
        }

        /// <summary>
        /// Plays the effect registered as ButtonClick through the name lookup.
        /// </summary>
        public static void PlayClick()
        {
            Play("ButtonClick");
        }
    }
}
