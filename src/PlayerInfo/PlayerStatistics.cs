/*
 * Keeps per-player counters, keyed by ParamType, and the player's name, both persisted through
 * SavePrefs. Init loads the name, generating and saving one if it is missing, and rebuilds the
 * counters from two parallel int arrays of keys and values.
 */
using UnityEngine;
using Dordevel;

namespace PlayerInfo
{
    public static class PlayerStatistics
    {
        public enum ParamType
        {
            Session, GameStart, GameOver, GameWon, Kill, Death, Damage, CasesGot, CasesOpen, CardsSold, CardsUpgrade, Shots, Hits
        }

        private static bool initialized = false;
        
        private static string playerName;
        /// <summary>
        /// Records each counter's first-use order so that Save can write keys and values at
        /// matching indexes.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<ParamType, int> values = new System.Collections.Generic.Dictionary<ParamType, int>();
        private static readonly System.Collections.Generic.List<ParamType> usedKeys = new System.Collections.Generic.List<ParamType>();

        public static void Init()
        {
            if (initialized) {
                return;
            }

            playerName = SavePrefs.GetString("PlayerName");
            if (string.IsNullOrEmpty(playerName))
            {
                playerName = Default.Utils.NameGenerator.GetName();
                SavePrefs.SetString("PlayerName", playerName);
                SavePrefs.Save();
            }

            var keys = SavePrefs.Get("PlayerStatistics_keys", new int[0]);
            var vals = SavePrefs.Get("PlayerStatistics_values", new int[0]);
            // The loop stops at the shorter array, so a length mismatch drops the extra entries
            // instead of throwing.
            for (var i = 0; i < keys.Length && i < vals.Length; i++)
            {
                values.Add((ParamType)keys[i], vals[i]);
                usedKeys.Add((ParamType)keys[i]);
            }

            initialized = true;
        }

        public static string Name
        {
            get => playerName;
            set
            {
                playerName = value;
                SavePrefs.SetString("PlayerName", playerName);
                SavePrefs.Save();
            }
        }

        public static int Get(ParamType type)
        {
            if (!values.ContainsKey(type))
            {
                return 0;
            }

            return values[type];
        }

        /// <summary>
        /// Creates the counter at value on first use and otherwise adds to it; each call rewrites
        /// both saved arrays.
        /// </summary>
        public static void Add(ParamType type, int value = 1)
        {
            if (!values.ContainsKey(type))
            {
                values.Add(type, value);
                usedKeys.Add(type);
            }
            else
            {
              values[type] += value;

            }

            Save();
        }

        private static void Save()
        {
            var keys = new int[values.Count];
            var vals = new int[values.Count];
            for (var i = 0; i < usedKeys.Count; i++)
            {
                keys[i] = (int) usedKeys[i];
                vals[i] = values[usedKeys[i]];
            }
            
            SavePrefs.Set("PlayerStatistics_keys", keys);
            SavePrefs.Set("PlayerStatistics_values", vals);
        }
    }
}
