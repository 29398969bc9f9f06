/*
 * Wraps each configured unit from UnitsInfo in a Unit object, indexed by name, that lazily loads
 * and stores its level and spare experience as encrypted SavePrefs entries. Changes to these raise
 * OnUnitChanged. The selected unit's name is stored as a plain string, and changes to it raise
 * OnUnitSelected. Init must run before Get, GetAllAvailable or SelectedUnit, because the name
 * index they read is empty until then. The setters write only to SavePrefs in memory, so a later
 * SavePrefs.Save is needed to persist them.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.Events;
using Default.Utils;
using PlayerInfo;
using Dordevel;

namespace PlayerInfo
{
    public static class Units
    {
        private class UnityEventUnit : UnityEvent<Unit> { }
        private const string keySelectedUnit = "PlayerInfo_unit_selected";
        
        public static readonly UnityEvent<Unit> OnUnitChanged = new UnityEventUnit();
        public static readonly UnityEvent<Unit> OnUnitSelected = new UnityEventUnit();

        private static readonly Dictionary<string, Unit> namedUnits = new Dictionary<string, Unit>();

        public static Unit SelectedUnit
        {
            get
            {
                // An unknown or absent saved name falls back to the first unit in UnitsInfo.Units.
                var unitName = SavePrefs.GetString(keySelectedUnit);
                return Get(unitName) ?? Get(UnitsInfo.Units[0].Name);
            }
            set
            {
                if (value != null)
                {
                    SavePrefs.SetString(keySelectedUnit, value.Name);
                }
                else
                {
                    SavePrefs.DeleteKey(keySelectedUnit, false);
                }

                // Listeners receive the resolved unit, so clearing the selection with null reports
                // the fallback unit.
                OnUnitSelected.Invoke(SelectedUnit);
            }
        }

        public class Unit
        {
            /// <summary>
            /// Cached values, null until first read or write; Reset sets them back to null so the
            /// next read reloads from SavePrefs.
            /// </summary>
            private SInt vacantExperience;
            private SInt level;

            public readonly UnitsInfo.Unit Info;

            public Unit(UnitsInfo.Unit info)
            {
                Info = info;
            }

            public string Name => Info.Name;

            private string keyVacantExperience => $"PlayerInfo_unit_{Name}_vacantExperience";
            public int VacantExperience
            {
                get
                {
                    if (vacantExperience == null)
                    {
                        // A unit with no saved entry starts with 0 spare experience.
                        vacantExperience = new SInt(SavePrefs.GetInt(keyVacantExperience, 0, true));
                    }
                    return vacantExperience.Value;
                }
                set
                {
                    if (vacantExperience == null)
                    {
                        vacantExperience = new SInt(value);
                    }
                    else
                    {
                        vacantExperience.Value = value;
                    }
                    SavePrefs.SetInt(keyVacantExperience, value, true);
                    OnUnitChanged.Invoke(this);
                }
            }

            /// <summary>
            /// The cost of the next level, looked up by the current level in UnitsInfo.
            /// </summary>
            public int ExperienceForNextLevel => UnitsInfo.GetLevel(Level).Experience;
            
            private string keyLevel => $"PlayerInfo_unit_{Name}_level";
            public int Level
            {
                get
                {
                    if (level == null)
                    {
                        // With no saved level, the configured InitialLevel is used, and an
                        // InitialLevel of 0 leaves the unit unavailable.
                        level = new SInt(SavePrefs.GetInt(keyLevel, Info.InitialLevel, true));
                    }
                    return level.Value;
                }
                set
                {
                    if (level == null)
                    {
                        level = new SInt(value);
                    }
                    else
                    {
                        level.Value = value;
                    }
                    SavePrefs.SetInt(keyLevel, value, true);
                    OnUnitChanged.Invoke(this);
                }
            }

            public bool IsAvailable => Level > 0;
            public bool CanLevelUp => VacantExperience >= ExperienceForNextLevel;

            public bool LevelUp()
            {
                if (!CanLevelUp)
                {
                    return false;
                }
                
                // Spends the cost and then raises the level; each step saves and raises
                // OnUnitChanged, so the event fires twice. The cost is read before Level changes,
                // so 150 spare with a cost of 100 leaves 50 spare and Level one higher.
                VacantExperience-=ExperienceForNextLevel;
                Level++;
                return true;
            }
            
            public void Reset()
            {
                // The keys are deleted with useCrypto true to match the hashed keys that the
                // setters wrote.
                SavePrefs.DeleteKey(keyVacantExperience, true);
                SavePrefs.DeleteKey(keyLevel, true);
                vacantExperience = null;
                level = null;
                OnUnitChanged.Invoke(this);
            }
        }

        public static void Init()
        {
            var units = UnitsInfo.Units;
            for (var i = 0; i < units.Length; i++)
            {
                var unit = new Unit(units[i]);
                // Unit names must be unique, since Dictionary.Add throws on a duplicate name.
                namedUnits.Add(unit.Name, unit);
            }
        }

        public static Unit Get(string name)
        {
            return namedUnits.TryGetValue(name, out var unit) ? unit : null;
        }

        /// <summary>
        /// Returns a new list on each call, holding only units whose Level is above 0.
        /// </summary>
        public static List<Unit> GetAllAvailable()
        {
            var units = new List<Unit>();
            foreach (var u in namedUnits.Values)
            {
                if (u.IsAvailable)
                {
                    units.Add(u);
                }
            }

            return units;
        }
    }
}
