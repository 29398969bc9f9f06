/*
 * Looks up display strings by key in a dictionary that is built once, on first use, from the
 * Localization asset. Each lookup picks the Russian or English text and falls back step by step.
 * The language is cached in a static field: GetLanguage reads it from PlayerPrefs only while it is
 * Unknown and turns anything but Russian into English. SetLanguage updates both the cache and
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// Strings by key from the Resources asset "Localization", in the language chosen in the
    /// settings (kept in PlayerPrefs). A key without a translation is returned as it is.
    /// </summary>
    public static class Localizator
    {
        private const string keyLanguage = "language";

        private static Dictionary<string, LocalizationData.Item> items;
        private static SystemLanguage language = SystemLanguage.Unknown;

        public static string s(this string key, SystemLanguage language = SystemLanguage.Unknown)
        {
            Init();
            if (language == SystemLanguage.Unknown)
                language = GetLanguage();

            if (!items.TryGetValue(key, out var item))
                return key;

            var text = language == SystemLanguage.Russian ? item.Russian : item.English;
            // Fallback order: for Russian, an empty Russian text gives the English one, and an
            // empty English text gives the key itself.
            return string.IsNullOrEmpty(text) ? (string.IsNullOrEmpty(item.English) ? key : item.English) : text;
        }

        public static SystemLanguage GetLanguage()
        {
            if (language == SystemLanguage.Unknown)
            {
                // Nothing stored, an unparsable name or any language other than Russian all give
                // English.
                if (!Enum.TryParse(PlayerPrefs.GetString(keyLanguage), out language) || language != SystemLanguage.Russian)
                    language = SystemLanguage.English;
            }
            return language;
        }

        public static void SetLanguage(SystemLanguage language)
        {
            Localizator.language = language;
            PlayerPrefs.SetString(keyLanguage, language.ToString());
        }

        private static void Init()
        {
            if (items != null)
                return;

            // The dictionary is set before loading, so a missing asset leaves it empty and every
            // key then comes back as itself, with no retry.
            items = new Dictionary<string, LocalizationData.Item>();
            var data = Resources.Load<LocalizationData>("Localization");
            if (data == null)
                return;

            foreach (var item in data.Items)
                items[item.Key] = item;
        }
    }

    public class LocalizationData : ScriptableObject
    {
        [Serializable]
        public class Item
        {
            public string Key;
            public string English;
            public string Russian;
        }

        public List<Item> Items;
    }
}
