/*
 * Keeps every saved value in one in-memory dictionary, which is written to a single PlayerPrefs
 * entry as a hex string of its serialized bytes. Init must run before any other member, because
 * they all read data and preferences. The setters and DeleteKey change only memory and bump a
 * version counter; nothing reaches PlayerPrefs until Save runs. With useCrypto, values are stored
 * as encrypted serialized bytes, and if UseCryptoToKeys is on, keys are replaced by their
 * Crypto.SHA256 hash. A value must therefore be read with the same useCrypto flag and accessor
 * family it was written with.
 */
using System.Collections.Generic;
using UnityEngine;
using Dordevel.Crypto;

namespace Dordevel
{
    public static class SavePrefs
    {
        /// <summary>
        /// Null until Init runs. Keys are plain or hashed names, and values are boxed int, long,
        /// float or string, or byte arrays, depending on which setter wrote them.
        /// </summary>
        private static Dictionary<string, object> data = null;

        [CreateAssetMenu(fileName = "Assets/Resources/Dordevel/SavePreferences", menuName = "Dordevel/Config/SavePreferences", order = 1)]
        public class PreferencesSO : ScriptableObject
        {
            public Preferences Preferences;
        }

        /// <summary>
        /// Settings read from the optional SavePreferences asset, with these defaults used when the
        /// asset is absent. PlayerPrefsKey names the single PlayerPrefs entry, and the two version
        /// keys are entries inside the dictionary.
        /// </summary>
        [System.Serializable]
        public class Preferences
        {
            public string PlayerPrefsKey = "SavePrefsData";
            public string VersionKey = "version";
            public string GlobalVersionKey = "globalversion";
            public bool UseCryptoToKeys = true;
        }
        
        private static Preferences preferences;
        

        public static bool Initialized => initialized;
        private static bool initialized = false;

        public static void Init()
        {
            if (initialized)
                return;
            
            var preferencesSO = Resources.Load<PreferencesSO>("Dordevel/SavePreferences");
            if (preferencesSO != null)
            {
                preferences = preferencesSO.Preferences;
            }
            else
            {
                preferences = new Preferences();
            }

            if (PlayerPrefs.HasKey(preferences.PlayerPrefsKey))
            {
                // A corrupt or unreadable saved blob is ignored: the exception is swallowed, data
                // stays null, and a fresh dictionary is built below, so the earlier save is
                // dropped rather than stopping Init.
                try {
                    data = Crypto.Crypto.DeserializeFromBytes<Dictionary<string, object>>(Crypto.Crypto.ConvertFromHex(PlayerPrefs.GetString(preferences.PlayerPrefsKey)));
                } catch (System.Exception) {
                   
                }
            }
            
            if (data == null)
            {
                data = new Dictionary<string, object>();
                // The version entries are seeded only for a fresh dictionary. VersionKey must hold
                // a boxed long because Version unboxes it with a (long) cast, while
                // GlobalVersionKey holds an int.
                if (!data.ContainsKey(preferences.GlobalVersionKey))
                {
                    data.Add(preferences.GlobalVersionKey, 0);
                }

                if (!data.ContainsKey(preferences.VersionKey))
                {
                    data.Add(preferences.VersionKey, 0L);
                }
            }
            
            initialized = true;
        }

        public static void Save()
        {
            // Serializes the whole dictionary, encrypted byte arrays included, and stores it as
            // hex under PlayerPrefsKey; this is the step that persists what the setters changed.
            var convertedData = Crypto.Crypto.ConvertToHex(Crypto.Crypto.SerializeToBytes(data));
            PlayerPrefs.SetString(preferences.PlayerPrefsKey, convertedData);
        }

        /// <summary>
        /// Counts changes since the dictionary was created; each Set call and each DeleteKey adds
        /// one.
        /// </summary>
        public static long Version => (long)data[preferences.VersionKey];

        public static void DeleteAll()
        {
            data.Clear();
            // PlayerPrefs.DeleteAll clears every PlayerPrefs key, not only PlayerPrefsKey. Both
            // version entries are then re-seeded at zero so Version can still unbox its value.
            PlayerPrefs.DeleteAll();
            
            data.Add(preferences.VersionKey, 0L);
            data.Add(preferences.GlobalVersionKey, 0);
        }

        public static void DeleteKey(string key, bool useCrypto)
        {
            string usingKey = key;
            // The key is hashed only when both the caller and the preferences ask for it, which
            // matches how the crypto setters store keys.
            if (useCrypto && preferences.UseCryptoToKeys)
            {
                usingKey = Crypto.Crypto.SHA256(key);
            }

            if (data.ContainsKey(usingKey))
            {
                data.Remove(usingKey);
            }
            // The version is bumped even when the key was absent.
            VersionIncr();
        }

        public static bool HasKey(string key, bool useCrypto = false)
        {
            string usingKey = key;
            if (useCrypto && preferences.UseCryptoToKeys)
            {
                usingKey = Crypto.Crypto.SHA256(key);
            }

            if (data.ContainsKey(usingKey))
            {
                return true;
            }

            return false;
        }

        public static float GetFloat(string key, float defaultValue = 0, bool useCrypto = false)
        {
            // A plain read expects the value boxed as exactly float, as SetFloat without crypto
            // stores it; an int stored under the key would make the (float) cast throw.
            if (!useCrypto)
            {
                if (data.ContainsKey(key))
                {
                    return (float) data[key];
                }
                return defaultValue;
            }

            var futureKey = key;
            if (preferences.UseCryptoToKeys)
            {
                futureKey = Crypto.Crypto.SHA256(key);
            }

            // Encrypted entries are byte arrays, so the value is decrypted and then deserialized
            // back to a float.
            if (data.ContainsKey(futureKey))
            {
                return Crypto.Crypto.DeserializeFromBytes<float>(Crypto.Crypto.Decrypt((byte[]) data[futureKey]));
            }

            return defaultValue;
        }

        /// <summary>
        /// Works like GetFloat, but a plain read expects a boxed int such as a plain SetInt stores.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0, bool useCrypto = false)
        {
            if (!useCrypto)
            {
                if (data.ContainsKey(key))
                {
                    return (int) data[key];
                }
                return defaultValue;
            }
            
            var futureKey = key;
            if (preferences.UseCryptoToKeys)
            {
                futureKey = Crypto.Crypto.SHA256(key);
            }

            if (data.ContainsKey(futureKey))
            {
                return Crypto.Crypto.DeserializeFromBytes<int>(Crypto.Crypto.Decrypt((byte[]) data[futureKey]));
            }

            return defaultValue;
        }
        
        /// <summary>
        /// Works like GetFloat for strings; a missing key returns defaultValue, which is the empty
        /// string unless one is given.
        /// </summary>
        public static string GetString(string key, string defaultValue = "", bool useCrypto = false)
        {
            if (!useCrypto)
            {
                if (data.ContainsKey(key))
                {
                    return (string) data[key];
                }
                return defaultValue;
            }
            
            var futureKey = key;
            if (preferences.UseCryptoToKeys)
            {
                futureKey = Crypto.Crypto.SHA256(key);
            }

            if (data.ContainsKey(futureKey))
            {
                return Crypto.Crypto.DeserializeFromBytes<string>(Crypto.Crypto.Decrypt((byte[]) data[futureKey]));
            }

            return defaultValue;
        }

        /// <summary>
        /// Unlike the typed getters, the plain path also holds serialized bytes, so it pairs with
        /// Set&lt;T&gt; and cannot read values written by a plain SetInt, SetFloat or SetString.
        /// The crypto paths of all accessors use the same Encrypt(SerializeToBytes) form, so a
        /// crypto SetInt value reads back with a crypto Get&lt;int&gt;.
        /// </summary>
        public static T Get<T>(string key, T defaultValue, bool useCrypto = false)
        {
            if (!useCrypto)
            {
                if (data.ContainsKey(key))
                {
                    return Crypto.Crypto.DeserializeFromBytes<T>((byte[]) data[key]);
                }
                return defaultValue;
            }
            
            var futureKey = key;
            if (preferences.UseCryptoToKeys)
            {
                futureKey = Crypto.Crypto.SHA256(key);
            }

            if (data.ContainsKey(futureKey))
            {
                return Crypto.Crypto.DeserializeFromBytes<T>(Crypto.Crypto.Decrypt((byte[]) data[futureKey]));
            }
            
            return defaultValue;
        }

        /// <summary>
        /// Adds or overwrites the entry; on the crypto path the key parameter itself is replaced by
        /// its hash. For example, SetFloat("vol", 0.5f) stores a boxed 0.5f under "vol" and raises
        /// Version by one.
        /// </summary>
        public static void SetFloat(string key, float value, bool useCrypto = false)
        {
            if (!useCrypto)
            {
                if (!data.ContainsKey(key))
                {
                    data.Add(key, value);
                }
                else
                {
                    data[key] = value;
                }
            }
            else
            {
                if (preferences.UseCryptoToKeys)
                {
                    key = Crypto.Crypto.SHA256(key);
                }

                if (!data.ContainsKey(key))
                {
                    data.Add(key, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value)));
                }
                else
                {
                    data[key] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value));
                }
            }
            
            VersionIncr();
        }

        public static void SetInt(string key, int value, bool useCrypto = false)
        {
            if (!useCrypto)
            {
                if (!data.ContainsKey(key))
                {
                    data.Add(key, value);
                }
                else
                {
                    data[key] = value;
                }
            }
            else
            {
                if (preferences.UseCryptoToKeys)
                {
                    key = Crypto.Crypto.SHA256(key);
                }

                if (!data.ContainsKey(key))
                {
                    data.Add(key, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value)));
                }
                else
                {
                    data[key] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value));
                }
            }
            
            VersionIncr();
        }
        
        public static void SetString(string key, string value, bool useCrypto = false)
        {
            if (!useCrypto)
            {
                if (!data.ContainsKey(key))
                {
                    data.Add(key, value);
                }
                else
                {
                    data[key] = value;
                }
            }
            else
            {
                if (preferences.UseCryptoToKeys)
                {
                    key = Crypto.Crypto.SHA256(key);
                }

                if (!data.ContainsKey(key))
                {
                    data.Add(key, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value)));
                }
                else
                {
                    data[key] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value));
                }
            }
            
            VersionIncr();
        }

        /// <summary>
        /// Even without crypto, the value is stored as serialized bytes, which is why Get&lt;T&gt;
        /// deserializes on its plain path too. Arrays such as the case and statistics lists go
        /// through here.
        /// </summary>
        public static void Set<T>(string key, T value, bool useCrypto = false)
        {
            if (!useCrypto)
            {
                if (!data.ContainsKey(key))
                {
                    data.Add(key, Crypto.Crypto.SerializeToBytes(value));
                }
                else
                {
                    data[key] = Crypto.Crypto.SerializeToBytes(value);
                }
            }
            else
            {
                if (preferences.UseCryptoToKeys)
                {
                    key = Crypto.Crypto.SHA256(key);
                }

                if (!data.ContainsKey(key))
                {
                    data.Add(key, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value)));
                }
                else
                {
                    data[key] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes(value));
                }
            }
            
            VersionIncr();
        }

        /// <summary>
        /// Reads Version and writes it back one higher as a long, keeping the boxed type that the
        /// Version cast needs; for example, 41 becomes 42.
        /// </summary>
        private static void VersionIncr()
        {
            data[preferences.VersionKey] = Version + 1L;
        }

    }
}
