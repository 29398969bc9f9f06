/*
 * Holds the chest catalogue as a Resources asset and answers lookups by name or ID from two static
 * dictionaries. Init loads the asset once and builds the dictionaries, and GetCase and
 * GetCaseNames call Init first, so they need no setup. LoadFromGD can instead hand a tab-separated
 * sheet to Parser, which merges its rows into the loaded items and then calls LoadEnd. LoadEnd
 * rebuilds the dictionaries and runs the stored callback. The asset's item list is edited in
 * memory, so all later lookups see the merged data. CaseName carries a name and an ID, converts
 * from string, and converts to string or int.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;


namespace Data
{
    [CreateAssetMenu(fileName = "Assets/Resources/ChestList", menuName = "GameConfigs/Base/ChestList", order = 1)]
    public class CaseList : ScriptableObject
    {
        /// <summary>
        /// With this left empty, LoadFromGD skips the sheet and just indexes the asset's current
        /// items before running the callback.
        /// </summary>
        private const string googleDocsUrl = "";

        /// <summary>
        /// The one loaded asset shared by every static member; it stays null until Init or
        /// LoadFromGD loads it.
        /// </summary>
        private static CaseList _current;
        public List<Case> items;
        /// <summary>
        /// Compared as an invariant-culture float with a sheet's version, and a lower sheet version
        /// is rejected.
        /// </summary>
        public string Version;


        private static Dictionary<string, Case> casesByName;
        private static Dictionary<int, Case> casesByID;
        /// <summary>
        /// Kept here so Parser, called back by the loader, can reach the caller's callback.
        /// </summary>
        private static Action onLoadEnd;

        public static void Init()
        {
            // Returns early once loaded, so repeated accessor calls do not reload the asset or
            // rebuild the indexes.
            if (_current != null)
                return;
            
            _current = Resources.Load<CaseList>("ChestList");
            FillDictionaries();
        }

        public static void LoadFromGD(Action onLoadEnd)
        {
            CaseList.onLoadEnd = onLoadEnd;
            if (_current == null)
                _current = Resources.Load<CaseList>("ChestList");
            
            if (string.IsNullOrEmpty(googleDocsUrl))
            {
                FillDictionaries();
                if (onLoadEnd != null)
                    onLoadEnd();

                return;
            }

            Default.Utils.GoogleDocsLoader.Load(googleDocsUrl, Parser);
        }
        
        /// <summary>
        /// Rebuilds both indexes from scratch. Dictionary.Add throws on a repeated key, so every
        /// item needs a unique non-null Name and a unique ID.
        /// </summary>
        private static void FillDictionaries()
        {
            casesByName = new Dictionary<string, Case>();
            casesByID = new Dictionary<int, Case>();
            
            for (int i = 0; i < _current.items.Count; i++)
            {
                casesByName.Add(_current.items[i].Name, _current.items[i]);
                casesByID.Add(_current.items[i].ID, _current.items[i]);
            }
        }
        

        public static List<string> GetCaseNames()
        {
            Init();
            return _current.items.Select(chest => chest.Name).ToList();
        }
        
        public static Case GetCase(string name)
        {
            Init();
            // An unknown name gives null instead of throwing.
            if (casesByName.ContainsKey(name))
                return casesByName[name];
            
            return null;
        }

        public static Case GetCase(int id)
        {
            Init();
            if (casesByID.ContainsKey(id))
                return casesByID[id];
            
            return null;
        }
        
        /// <summary>
        /// Reads the sheet in two passes: first it finds the version row, then it applies the ID,
        /// Name, TimeToOpen and Resourses rows. For example, the tab-separated rows ID 3, Name Gold
        /// and Resourses Money 10 20 leave case 3 named Gold with one Money drop of 10 to 20. Case
        /// 3 is created if no item has that ID.
        /// </summary>
        private static void Parser(string handlerText)
        {
            // A null text still ends the load, so the caller's callback runs.
            if (handlerText == null)
            {
                LoadEnd();
                return;
            }

            try
            {
                string[] lines = handlerText.Split('\n');
                string newVersion = "0";
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] values = lines[i].Split('\t');
                    // Only the first row whose first cell reads version, in any letter case,
                    // counts. If that row has no usable value, the version stays "0".
                    if (values.Length < 1 || string.IsNullOrEmpty(values[0])) continue;
                    if (values[0].ToLower() == "version")
                    {
                        if (values.Length < 2 || string.IsNullOrEmpty(values[1]) || values[1] == "\r")
                            break;
                        
                        newVersion = values[1];
                        break;
                    }
                }

                // Example: with an asset Version of 1.2, a sheet version of 1.1 throws here. The
                // catch below swallows it, no rows are applied, and the callback still runs.
                if (newVersion == null || Convert.ToSingle(newVersion, CultureInfo.InvariantCulture) < Convert.ToSingle(_current.Version, CultureInfo.InvariantCulture))
                {
                    throw new ArgumentException("version from GD is not correct");
                }


                Case chest = null;
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] values = lines[i].Split('\t');
                    // A blank first cell ends the current block, so later field rows need a new ID
                    // row first.
                    if (values.Length < 1 || string.IsNullOrEmpty(values[0]))
                    {
                        chest = null;
                        continue;
                    }
                    
                    switch (values[0])
                    {
                        case "ID":
                            int id = Convert.ToInt32(values[1]);
                            chest = null;
                            for (int j = 0; j < _current.items.Count; j++)
                            {
                                if (_current.items[j].ID == id)
                                {
                                    chest = _current.items[j];
                                    break;
                                }
                            }

                            if (chest == null)
                            {
                                chest = new Case {ID = id};
                                _current.items.Add(chest);
                            }
                            // Drops are cleared on each ID row, so the sheet's Resourses rows
                            // replace the stored list instead of adding to it.
                            chest.Resourses = new Case.DropResourse[0];
                            break;
                        case "Name":
                            // A field row outside an ID block stops parsing at once. Rows already
                            // applied stay, but Version is not updated.
                            if (chest == null) { LoadEnd(); return; }
                            chest.Name = values[1].Replace("\r", string.Empty);
                            break;
                        case "TimeToOpen":
                            if (chest == null) { LoadEnd(); return; }
                            // Commas are turned into dots so "2,5" and "2.5" read alike in any culture.
                            chest.TimeToOpen = Convert.ToSingle(values[1].Replace(',', '.'), CultureInfo.InvariantCulture);
                            break;
                        case "Resourses":
                            if (chest == null) { LoadEnd(); return; }
                            // The array grows by one per row and the earlier drops are copied
                            // over, so drops keep sheet order.
                            var drops = new Case.DropResourse[chest.Resourses.Length + 1];
                            for (int j = 0; j < chest.Resourses.Length; j++)
                            {
                                drops[j] = chest.Resourses[j];
                            }
                            Case.DropResourse drop = new Case.DropResourse();
                            // Any other type text leaves Type at its default value.
                            switch (values[1].Replace("\r", string.Empty))
                            {
                                case "Money":
                                    drop.Type = PlayerInfo.Money.Param.Money;
                                    break;
                                case "PremiumMoney":
                                    drop.Type = PlayerInfo.Money.Param.PremiumMoney;
                                    break;
                            }
                            
                            // A missing column throws here, and the catch swallows it, keeping the
                            // edits made so far.
                            drop.MinCount = Convert.ToInt32(values[2]);
                            drop.MaxCount = Convert.ToInt32(values[3]);

                            drops[drops.Length - 1] = drop;
                            chest.Resourses = drops;
                            break;
                    }
                }

                _current.Version = newVersion;
            }
            catch (Exception)
            {
            }

            // Reached after success or after any swallowed exception. Edits applied before a
            // failure stay in the items, and Version changes only when every row parses.
            LoadEnd();
        }

        /// <summary>
        /// Reindexes so lookups see new or renamed cases. It then runs the callback once and clears
        /// it, so a later load cannot fire it again.
        /// </summary>
        private static void LoadEnd()
        {
            FillDictionaries();
            if (onLoadEnd != null)
            {
                onLoadEnd();
                onLoadEnd = null;
            }
        }
    }

    [Serializable]
    public class CaseName
    {
        public string Name;
        public int ID;

        /// <summary>
        /// The ID is left at 0, so converting the result to int gives 0.
        /// </summary>
        public static implicit operator CaseName(string value)
        {
            return new CaseName {Name = value};
        }

        public static implicit operator string(CaseName value)
        {
            return value.Name;
        }

        public static implicit operator int(CaseName value)
        {
            return value.ID;
        }
    }
}
