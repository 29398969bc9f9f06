/*
 * Holds weapon configuration in a ScriptableObject loaded from Resources, indexed by ID in a
 * static dictionary, and can patch it at runtime from a tab-separated published sheet. GetWeapon
 * goes through Init, which loads the asset and builds the index on first use. LoadFromGD stores
 * the caller's callback and starts the download. Parser applies the sheet, logs any error, and
 * ends in LoadEnd, which rebuilds the index and fires the callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Default.Utils;
using Game.Unit;
using UnityEngine;

namespace Data
{
   [CreateAssetMenu(fileName = "Assets/Resources/WeaponList", menuName = "GameConfigs/Base/WeaponList", order = 1)]
   public class WeaponList : ScriptableObject
   {
      private const string googleDocsUrl =
         "https://docs.google.com/spreadsheets/d/e/YOUR_PUBLISHED_SPREADSHEET_ID/pub?gid=736101548&single=true&output=tsv";

      private static string[] tableColumnTitles = new string[]
      {
         "ID", "Name", "Damage", "ValueLevelUp", "BurstVolume", "ScatterAngle", "Range",
         "BulletSpeed", "ComboMax", "ComboRegenerationSpeed", "BurstDelay", "AimDelay",
         "ShotDuration", "AffectTime", "PlaceTime"
      };

      private static WeaponList instance;

      /// <summary>
      /// Inspector list of weapons; IDs must be unique, or building the index throws.
      /// </summary>
      public List<Weapon> items;
      /// <summary>
      /// Version of the applied data. Sheets whose first header cell holds a lower number are
      /// rejected, and a fully parsed sheet stores its number here.
      /// </summary>
      public int Version;

      private static Action onLoadEnd;

      /// <summary>
      /// Static ID index rebuilt by FillDictionaries; Init treats it and instance together as the
      /// loaded state.
      /// </summary>
      private static Dictionary<int, Weapon> itemsDictionary;

      /// <summary>
      /// Returns early only when both the asset and the index exist, so a LoadFromGD that has
      /// loaded the asset but not finished still gets an index built here.
      /// </summary>
      public static void Init()
      {
         if (instance != null && itemsDictionary != null)
         {
            return;
         }

         instance = Resources.Load<WeaponList>("WeaponList");
         instance.FillDictionaries();
      }

      /// <summary>
      /// The asset is loaded but not indexed here; the index is built when loading ends.
      /// </summary>
      public static void LoadFromGD(Action onLoadEnd)
      {
         WeaponList.onLoadEnd = onLoadEnd;

         if (instance == null)
         {
            instance = Resources.Load<WeaponList>("WeaponList");
         }

         if (string.IsNullOrEmpty(googleDocsUrl))
         {
            instance.FillDictionaries();
            if (onLoadEnd != null)
            {
               onLoadEnd();
            }
         }
         else
         {
            GoogleDocsLoader.Load(googleDocsUrl, Parser);
         }
      }

      /// <summary>
      /// Replaces the index with a fresh one built from instance.items, so changes made to the list
      /// are picked up; a repeated ID makes Dictionary.Add throw.
      /// </summary>
      private void FillDictionaries()
      {
         itemsDictionary = new Dictionary<int, Weapon>();
         for (int i = 0; i < instance.items.Count; i++)
         {
            itemsDictionary.Add(instance.items[i].ID, instance.items[i]);
         }
      }

      /// <summary>
      /// Returns null for unknown IDs.
      /// </summary>
      public static Weapon GetWeapon(int id)
      {
         Init();
         return itemsDictionary.TryGetValue(id, out var weapon) ? weapon : null;
      }

      private static void Parser(string handlerText)
      {
         if (handlerText == null)
         {
            LoadEnd();
            return;
         }

         try
         {
            var str = handlerText.Split('\n');

            // Cell 0 of the header is the version; the other cells are column titles, matched to
            // data cells by index below.
            var headerFields = str[0].Split('\t'); //Document Titles
            int version;
            if (int.TryParse(headerFields[0], out version))
            {
               // Rejected before any weapon is touched; the exception is caught below and LoadEnd
               // still runs.
               if (version < instance.Version)
               {
                  throw new ArgumentException("version from GD is not correct");
               }
            }
            else
            {
               throw new ArgumentException("Document first cell doesn't contain version");
            }

            // Strips carriage returns so the last title, which ends the line, matches its case
            // label.
            for (int i = 0; i < headerFields.Length; i++)
            {
               if (headerFields[i].Length > 0)
               {
                  headerFields[i] = headerFields[i].Replace("\r", string.Empty);
               }
            }

            //Information about weapons
            for (int i = 1; i < str.Length; i++)
            {
               var blocks = str[i].Split('\t');

               if (blocks.Length == 0 || string.IsNullOrEmpty(blocks[0]))
               {
                  continue;
               }

               // int.Parse throws on a non-numeric ID, which ends the parse with earlier rows
               // already applied.
               int weaponId = int.Parse(blocks[0]);
               Weapon weapon = null;
               // Searches items directly rather than the index, so the lookup works even before
               // FillDictionaries has run.
               for (int j = 0; j < instance.items.Count; j++)
               {
                  if (instance.items[j].ID == weaponId)
                  {
                     weapon = instance.items[j];
                     break;
                  }
               }

               if (weapon == null)
               {
                  throw new Exception($"Unknown weapon id={weaponId}");
               }

               for (int j = 1; j < blocks.Length; j++)
               {
                  // The last cell of each line keeps its carriage return after the split on
                  // newline, so it is stripped here.
                  string value = blocks[j].Replace("\r", string.Empty);
                  if (value.Length == 0)
                  {
                     continue;
                  }

                  switch (headerFields[j])
                  {
                     case "Damage":
                        // Level 1 is passed here and to SetComboMax and SetAffectTime, as with
                        // unit health.
                        weapon.SetDamage(float.Parse(value, CultureInfo.InvariantCulture), 1);
                        break;
                     case "ValueLevelUp":
                        weapon.ValueLevelUp = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "BurstVolume":
                        weapon.BurstVolume = int.Parse(value);
                        break;
                     case "ScatterAngle":
                        weapon.ScatterAngle = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "Range":
                        weapon.Range = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "BulletSpeed":
                        weapon.BulletSpeed = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "ComboMax":
                        weapon.SetComboMax(int.Parse(value), 1);
                        break;
                     case "ComboRegenerationSpeed":
                        weapon.ComboRegenerationSpeed = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "BurstDelay":
                        weapon.BurstDelay = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "AimDelay":
                        weapon.AimDelay = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "ShotDuration":
                        weapon.ShotDuration = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "AffectTime":
                        weapon.SetAffectTime(float.Parse(value, CultureInfo.InvariantCulture), 1);
                        break;
                     case "PlaceTime":
                        weapon.PlaceTime = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                  }
               }
            }

            // Reached only when every row has been applied.
            instance.Version = version;
         }
         catch (Exception e)
         {
            // Logged and not rethrown, so LoadEnd always runs and startup is not blocked.
            Debug.LogError(e);
         }

         LoadEnd();
      }

      /// <summary>
      /// The index is rebuilt before notifying, so GetWeapon sees the asset's list when the
      /// callback runs; the callback is cleared so it fires once per LoadFromGD.
      /// </summary>
      private static void LoadEnd()
      {
         instance.FillDictionaries();
         if (onLoadEnd != null)
         {
            onLoadEnd.Invoke();
            onLoadEnd = null;
         }
      }
   }
}
