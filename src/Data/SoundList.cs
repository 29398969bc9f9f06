/*
 * Loads the SoundList asset from Resources once and indexes its clips by clip name, so sounds can
 * be fetched by string; both static getters trigger the load.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Data
{
    [CreateAssetMenu(fileName = "Assets/Resources/SoundList", menuName = "GameConfigs/Base/SoundList", order = 1)]
    public class SoundList : ScriptableObject
    {
        public AudioClip[] AudioClips;

        private static SoundList _instance;
        private static Dictionary<string, AudioClip> sounds;

        public static void Init()
        {
            if (_instance != null)
                return;
            _instance = Resources.Load<SoundList>("SoundList");
            // The map is built only on the first load, and two clips with the same name make
            // Dictionary.Add throw.
            sounds = new Dictionary<string, AudioClip>();
            for (int i = 0; i < _instance.AudioClips.Length; i++)
                sounds.Add(_instance.AudioClips[i].name, _instance.AudioClips[i]);
        }

        public static List<string> GetSoundNames()
        {
            Init();
            return sounds.Keys.ToList();
        }

        public static AudioClip GetSound(string name)
        {
            Init();
            // Unknown names yield null rather than an exception.
            return sounds.TryGetValue(name, out var clip) ? clip : null;
        }
    }
}
