/*
 * Holds unit and level configuration in a ScriptableObject loaded lazily from Resources, and can
 * overwrite it at runtime from two tab-separated published spreadsheets. The first access, through
 * Instance or LoadFromGD, loads the asset and indexes units by name, which GetUnit and the units
 * parser rely on. LoadFromGD starts both sheet downloads and keeps the caller's callback in a
 * static field. Each parser reports to LoadEnd whether it succeeds, fails or gets null text, and
 * LoadEnd fires the callback once both have reported. GetLevel turns a 1-based level into a Level
 * entry and extrapolates linearly past the end of the table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Default.Utils;
using Game.Unit;
using PlayerInfo;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Data
{
   [CreateAssetMenu(fileName = "Assets/Resources/UnitsInfo", menuName = "GameConfigs/Base/UnitsInfo", order = 1)]
   public class UnitsInfo : ScriptableObject
   {
      /// <summary>
      /// Resources path of the asset; both Instance and LoadFromGD load from it.
      /// </summary>
      private const string AssetName = "UnitsInfo";

      private static UnitsInfo instance;

      [SerializeField] private Unit[] units;
      [SerializeField] private List<Level> levels;
      /// <summary>
      /// Version of the applied unit data. ParserUnits rejects a sheet whose first header cell
      /// holds a lower number, and stores the sheet's number here after a full parse.
      /// </summary>
      [SerializeField] private int version;

      private const string googleDocsUrlUnits =
         "https://docs.google.com/spreadsheets/d/e/YOUR_PUBLISHED_SPREADSHEET_ID/pub?gid=1977167146&single=true&output=tsv";

      private const string googleDocsUrlLevels =
         "https://docs.google.com/spreadsheets/d/e/YOUR_PUBLISHED_SPREADSHEET_ID/pub?gid=1029475680&single=true&output=tsv";

      private static string[] tableUnitsColumnTitles = new string[]
      {
         "Name", "Health", "HealthLevelUp", "MoveSpeed"
      };

      private static string[] tableLevelsColumnTitles = new string[]
      {
         "Experience", "Money"
      };

      /// <summary>
      /// Name index filled by Init; names must be unique, because Dictionary.Add throws on a
      /// repeated key.
      /// </summary>
      private readonly Dictionary<string, Unit> namedUnits = new Dictionary<string, Unit>();

      /// <summary>
      /// Loads the asset and builds its name index on first access; later accesses reuse the cached
      /// asset.
      /// </summary>
      private static UnitsInfo Instance
      {
         get
         {
            if (instance == null)
            {
               instance = Resources.Load<UnitsInfo>(AssetName);
               instance.Init();
            }

            return instance;
         }
      }

      public static Unit[] Units => Instance.units;

      /// <summary>
      /// Levels are 1-based: level 1 is levels[0]. Values below 1 clamp to the first entry, and a
      /// level equal to Count returns the last entry through the final return.
      /// </summary>
      public static Level GetLevel(int level)
      {
         if (level < 1)
         {
            return Instance.levels[0];
         }

         if (level > Instance.levels.Count)
         {
            // Extrapolation needs at least three entries; with fewer, any level past the table
            // returns the last entry.
            if (Instance.levels.Count > 2)
            {
               var penultLevel = Instance.levels[Instance.levels.Count - 2];
               var lastLevel = Instance.levels[Instance.levels.Count - 1];

               // The number of steps past the end is level - Count. Example: with 5 entries of
               // experience 100, 200, 300, 400 and 500, level 7 gives times 2 and experience 500 +
               // (500 - 400) * 2 = 700; the price is extended the same way.
               return Level.Extrapolate(penultLevel, lastLevel, level - Instance.levels.Count);
            }

            return Instance.levels[Instance.levels.Count - 1];
         }

         return Instance.levels[level - 1];
      }

      /// <summary>
      /// Must run only once per loaded asset, because a second run would Add the same names again
      /// and throw; both load paths guard it with instance == null.
      /// </summary>
      private void Init()
      {
         for (int i = 0; i < units.Length; i++)
         {
            namedUnits.Add(units[i].Name, units[i]);
         }
      }

      /// <summary>
      /// Returns null for unknown names; the units parser turns that null into an error.
      /// </summary>
      public static Unit GetUnit(string name)
      {
         return Instance.namedUnits.TryGetValue(name, out var unit) ? unit : null;
      }

      /// <summary>
      /// Without exclude, the pick is uniform. With exclude, it redraws at most units.Length times,
      /// and if every draw hits an excluded unit the last draw is returned anyway. Example: with 4
      /// units it stops after 4 draws even if all of them were excluded.
      /// </summary>
      public static Unit GetUnitRandom(ICollection<Unit> exclude = null)
      {
         if (exclude == null)
         {
            return Instance.units[Random.Range(0, Instance.units.Length)];
         }

         Unit unit;
         int count = 0;
         do
         {
            unit = Instance.units[Random.Range(0, Instance.units.Length)];
            count++;
         } while (exclude.Contains(unit) && count < Instance.units.Length);

         return unit;
      }

      /// <summary>
      /// Counts parser completions for the current LoadFromGD; the callback fires at 2, one for
      /// each sheet.
      /// </summary>
      private static int loadEndCall = 0;

      public static void LoadFromGD(Action onFinish)
      {
         // The callback is stored and the counter reset before either load starts, so completions
         // are counted against this call.
         onLoadEnd = onFinish;
         loadEndCall = 0;

         // Same lazy load as Instance, so the parsers can look up units by name.
         if (instance == null)
         {
            instance = Resources.Load<UnitsInfo>(AssetName);
            instance.Init();
         }

         // With no URL, this sheet counts as finished at once, so the count of two is still
         // reached.
         if (string.IsNullOrEmpty(googleDocsUrlUnits))
         {
            LoadEnd();
         }
         else
         {
            GoogleDocsLoader.Load(googleDocsUrlUnits, ParserUnits);
         }

         if (string.IsNullOrEmpty(googleDocsUrlLevels))
         {
            LoadEnd();
         }
         else
         {
            GoogleDocsLoader.Load(googleDocsUrlLevels, ParserLevels);
         }
      }

      private static Action onLoadEnd;

      /// <summary>
      /// Receives the downloaded sheet text, or null when none arrived; null counts as a finished
      /// load and changes nothing.
      /// </summary>
      private static void ParserUnits(string handlerText)
      {
         if (handlerText == null)
         {
            LoadEnd();
            return;
         }

         try
         {
            var str = handlerText.Split('\n');

            // Carriage returns are removed so the last title on the line matches its case label.
            // Cell 0 holds the sheet version, and the other cells name the columns read below.
            var headerFields = str[0].Replace("\r", string.Empty).Split('\t'); //Document Titles
            int version;
            if (int.TryParse(headerFields[0], out version))
            {
               // A sheet older than the applied data is rejected before any unit is touched; the
               // exception is logged below and LoadEnd still runs.
               if (version < Instance.version)
               {
                  throw new Exception("version from GD is not correct");
               }
            }
            else
            {
               throw new Exception("Document first cell doesn't contain version");
            }

            //Information about units
            for (int i = 1; i < str.Length; i++)
            {
               var blocks = str[i].Split('\t');

               // Rows with an empty first cell, such as the empty string left after a trailing
               // newline, are skipped.
               if (blocks.Length == 0 || string.IsNullOrEmpty(blocks[0]))
               {
                  continue;
               }

               string unitTitle = blocks[0];
               Unit unit = GetUnit(unitTitle);
               if (unit == null)
               {
                  // Throwing here ends the parse: rows before this one stay applied, but version
                  // is not updated.
                  throw new Exception($"Unknown unit={unitTitle}");
               }

               for (int j = 1; j < blocks.Length; j++)
               {
                  string value = blocks[j];
                  // Empty cells leave the asset's current value in place.
                  if (value.Length == 0)
                  {
                     continue;
                  }

                  // Columns are matched by header title, so column order does not matter; unknown
                  // titles are ignored.
                  switch (headerFields[j])
                  {
                     case "Health":
                        // Invariant culture makes '.' the decimal separator on any device locale.
                        // Level 1 stores the value as base health directly, since SetHealth
                        // subtracts HealthLevelUp * (level - 1), which is zero here, so the order
                        // of the HealthLevelUp column does not matter.
                        unit.SetHealth(float.Parse(value, CultureInfo.InvariantCulture), 1);
                        break;
                     case "HealthLevelUp":
                        unit.HealthLevelUp = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                     case "MoveSpeed":
                        unit.MoveSpeed = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                  }
               }
            }

            // Reached only when every row parsed, so a rejected or partly applied sheet keeps the
            // old version.
            Instance.version = version;
         }
         catch (Exception e)
         {
            // Errors are logged and not rethrown, so startup continues with the data as it stands
            // and the LoadEnd call below is always reached.
            Debug.LogError(e);
         }

         LoadEnd();
      }

      /// <summary>
      /// Rebuilds the level table from rows of exactly two integer cells, experience first and
      /// money price second; rows of any other width, including the header, are skipped.
      /// </summary>
      private static void ParserLevels(string handlerText)
      {
         if (handlerText == null)
         {
            LoadEnd();
            return;
         }

         try
         {
            var str = handlerText.Split('\n');

            var headerFields = str[0].Split('\t'); //Document Titles
            var gdLevels = new List<Level>();
            //Information about levels
            for (int i = 1; i < str.Length; i++)
            {
               var blocks = str[i].Split('\t');

               if (blocks.Length != 2)
               {
                  continue;
               }

               // int.Parse throws on a non-numeric cell, which aborts the whole sheet and keeps
               // the existing levels.
               gdLevels.Add(new Level(int.Parse(blocks[0]), int.Parse(blocks[1])));
            }

            // The table is replaced only when more than two levels parsed, the same count GetLevel
            // needs to extrapolate; smaller results leave the old table in place.
            if (gdLevels.Count > 2)
            {
               Instance.levels = gdLevels;
            }
         }
         catch (Exception e)
         {
            Debug.LogError(e);
         }

         LoadEnd();
      }

      /// <summary>
      /// The callback is cleared after firing, so extra completions do nothing. LoadFromGD resets
      /// the counter, so each load waits for both of its sheets.
      /// </summary>
      private static void LoadEnd()
      {
         loadEndCall++;
         if (onLoadEnd != null && loadEndCall >= 2)
         {
            onLoadEnd.Invoke();
            onLoadEnd = null;
         }
      }

      /// <summary>
      /// Per-unit config edited in the inspector and patched by ParserUnits. It is a class, so
      /// GetUnit hands out the shared instance and a change is seen by every holder.
      /// </summary>
      [Serializable]
      public class Unit
      {
         [SerializeField] private string name;

         [SerializeField] private BodyObject bodyPrefab;

         [Header("In order of 'Weapon.Purpose'")]
         [SerializeField] private WeaponObject[] weaponPrefabs;

         [SerializeField] private Sprite icon;

         [SerializeField] private string className;

         [SerializeField] private string description;

         /// <summary>
         /// Base health at level 1; GetHealth adds HealthLevelUp for each level above 1.
         /// </summary>
         [Range(0.1f, 1000)] [SerializeField] private float health = 100;

         [Range(0.1f, 1000)] [SerializeField] public float HealthLevelUp = 10;

         [Range(0.1f, 100)] [SerializeField] public float MoveSpeed = 1;
         [Range(0f, 1f)] [SerializeField] private int initialLevel = 1;

         public string Name => name;
         public BodyObject BodyPrefab => bodyPrefab;
         public WeaponObject[] WeaponPrefabs => weaponPrefabs;

         /// <summary>
         /// Purpose values outside the array return null instead of throwing.
         /// </summary>
         public WeaponObject GetWeaponPrefab(Weapon.Purpose purpose)
         {
            var idx = (int) purpose;
            return 0 <= idx && idx < weaponPrefabs.Length ? weaponPrefabs[idx] : null;
         }

         /// <summary>
         /// Linear growth: health 100 and HealthLevelUp 10 give 100 + 10 * 2 = 120 at level 3.
         /// </summary>
         public float GetHealth(int level = 1)
         {
            return health + HealthLevelUp * (level - 1);
         }

         /// <summary>
         /// Inverse of GetHealth: SetHealth(120, 3) with HealthLevelUp 10 stores base 100, so
         /// GetHealth(3) returns 120 again. For levels above 1 the result depends on HealthLevelUp
         /// already being set.
         /// </summary>
         public void SetHealth(float health, int level = 1)
         {
            this.health = health - HealthLevelUp * (level - 1);
         }

         public int InitialLevel => initialLevel;

         public Sprite Icon => icon;
         public string ClassName => className;
         public string Description => description;
      }

      /// <summary>
      /// Experience threshold and money price of one level.
      /// </summary>
      [Serializable]
      public struct Level
      {
         [SerializeField] private int experience;
         [SerializeField] private Price price;

         /// <summary>
         /// Builds a price of the money type from a plain integer, matching the two sheet columns.
         /// </summary>
         public Level(int experience, int price)
         {
            this.experience = experience;
            this.price = new Price();
            this.price.Type = Money.Param.Money;
            this.price.Value = price;
         }

         public int Experience => experience;
         public Price Price => price;

         /// <summary>
         /// Continues the straight line through from and to: each step of times adds their
         /// difference to both experience and price value, and the price type is taken from to. A
         /// times of 0 returns to's values.
         /// </summary>
         public static Level Extrapolate(Level from, Level to, int times)
         {
            var nextLevel = new Level();
            nextLevel.experience = to.experience + (to.experience - from.experience) * times;
            nextLevel.price = new Price();
            nextLevel.price.Type = to.price.Type;
            nextLevel.price.Value = to.price.Value + (to.price.Value - from.price.Value) * times;

            return nextLevel;
         }
      }
   }
}
