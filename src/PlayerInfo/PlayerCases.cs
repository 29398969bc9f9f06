/*
 * Tracks the player's cases in two lists: timed cases, capped at three and stored with the time
 * they unlock, and instant cases, which have no cap. Init restores both lists from encrypted
 * SavePrefs entries. Each add or open updates a list, writes it back with SavePrefs.Save, raises
 * OnCasesAction and logs an Amplitude event. Opening a case rolls its loot, which either credits
 * Money directly or adds unit experience to a random available unit.
 */
using System;
using System.Collections.Generic;
using Data;
using Default.Utils;
using UnityEngine;
using Dordevel;
using Random = UnityEngine.Random;

namespace PlayerInfo
{
    public static class PlayerCases
    {
        private static List<CaseRow> cases = new List<CaseRow>();
        private static List<Case> instantCases = new List<Case>();
        private static bool initialized = false;

        /// <summary>
        /// Limits timed cases only; instant cases do not count against it.
        /// </summary>
        private const int maxCaseCount = 3;

        /// <summary>
        /// Raised with the affected Case after each add, open or boost.
        /// </summary>
        public static readonly Event<Case> OnCasesAction = new Event<Case>();

        [Serializable]
        public class CaseRow
        {
            public int CaseID;
            public DateTime OpenAt;
            
            public CaseRow(Case @case)
            {
                CaseID = @case.ID;
                // The unlock time is measured from SynchronizedTime.Time, the same source OpenCase
                // compares against.
                OpenAt = SynchronizedTime.Time.AddSeconds(@case.TimeToOpen);
            }

            public CaseRow(string data)
            {
                // Parses the "ID|ticks" form that ToString writes, so "5|1200" gives CaseID 5 and
                // an OpenAt of 1200 ticks. Any parse failure falls back to case 0 unlocking its
                // TimeToOpen seconds from now, so a corrupt entry still yields a row.
                try
                {
                    var parts = data.Split('|');
                    CaseID = Convert.ToInt32(parts[0]);
                    OpenAt = new DateTime(Convert.ToInt64(parts[1]));
                }
                catch (Exception)
                {
                    CaseID = 0;
                    OpenAt = SynchronizedTime.Time.AddSeconds(CaseList.GetCase(0).TimeToOpen);
                }
            }

            public override string ToString()
            {
                return $"{CaseID}|{OpenAt.Ticks}";
            }
        }

        public class CaseReward
        {
            public List<Price> Money;
            public string UnitName;

            public CaseReward() {
                Money = new List<Price>();
            }
        }

        public static void Init()
        {
            if (initialized) {
                return;
            }

            // Rows are stored encrypted as a string array. Empty strings are skipped, and at most
            // maxCaseCount rows are kept; any extras are dropped.
            var savedCases = SavePrefs.Get("PlayerCases_Cases", new string[0], true);
            if (savedCases != null)
            {
                for (var i = 0; i < savedCases.Length; i++) {
                    if (string.IsNullOrEmpty(savedCases[i])) {
                        continue;
                    }

                    if (cases.Count < maxCaseCount) {
                        cases.Add(new CaseRow(savedCases[i]));
                    }
                }
            }

            var savedInstantCases = SavePrefs.Get("PlayerCases_InstantCases", new int[0], true);
            for (var i = 0; i < savedInstantCases.Length; i++)
            {
                // Instant cases are stored by ID, and IDs for which CaseList.GetCase returns null
                // are dropped.
                var cs = CaseList.GetCase(savedInstantCases[i]);
                if (cs != null)
                {
                    instantCases.Add(cs);
                }
            }

            initialized = true;
        }
        
        public static bool AddCase(int caseId)
        {
            return AddCase(CaseList.GetCase(caseId));
        }

        public static bool AddCase(Case @case)
        {
            if (@case == null)
            {
                return false;
            }

            // A case with no wait goes to the instant list, which ignores the cap, so such a case
            // is never turned away.
            if (@case.TimeToOpen <= 0)
            {
                instantCases.Add(@case);
                SaveInstantCases();
                OnCasesAction.Invoke(@case);
                Amplitude.Instance.logEvent("case_get",  new Dictionary<string, object> { { "id", @case.ID }, { "case_count", cases.Count } } );
                PlayerStatistics.Add(PlayerStatistics.ParamType.CasesGot);
                return true;
            }

            // When three timed cases are held, the new one is discarded and only logged as
            // case_lost, and the caller gets false.
            if (CaseCount >= maxCaseCount)
            {
                Amplitude.Instance.logEvent("case_lost",  new Dictionary<string, object> { { "id", @case.ID } } );
                return false;
            }

            cases.Add(new CaseRow(@case));
            SaveCases();

            OnCasesAction.Invoke(@case);
            Amplitude.Instance.logEvent("case_get",  new Dictionary<string, object> { { "id", @case.ID }, { "case_count", cases.Count } } );
            PlayerStatistics.Add(PlayerStatistics.ParamType.CasesGot);
            return true;
        }

        public static bool AddCase(string caseName)
        {
            return AddCase(CaseList.GetCase(caseName));
        }

        public static int CaseCount => cases.Count;

        public static int InstantCaseCount => instantCases.Count;

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing; GetInstantCase does the
        /// same.
        /// </summary>
        public static CaseRow GetCase(int index)
        {
            if (index < 0 || index >= cases.Count)
            {
                return null;
            }
            
            return cases[index];
        }

        public static Case GetInstantCase(int index)
        {
            if (index < 0 || index >= instantCases.Count)
            {
                return null;
            }

            return instantCases[index];
        }

        public static CaseReward OpenCase(CaseRow caseRow)
        {
            // Contains uses reference equality because CaseRow does not override Equals, so the
            // row must be one obtained from GetCase rather than a fresh copy.
            if (caseRow == null || !cases.Contains(caseRow))
            {
                return null;
            }

            var c = CaseList.GetCase(caseRow.CaseID);
            // A case is ready once OpenAt is no later than the synchronized time. An unknown case
            // ID or a still-locked row returns null and leaves the list unchanged.
            if (c == null || (caseRow.OpenAt - SynchronizedTime.Time).TotalSeconds > 0)
            {
                return null;
            }

            // The row is removed and saved before loot is rolled, so a second OpenCase with the
            // same row returns null.
            cases.Remove(caseRow);
            SaveCases();

            OnCasesAction.Invoke(c);
            Amplitude.Instance.logEvent("case_open",  new Dictionary<string, object> { { "id", c.ID } } );
            PlayerStatistics.Add(PlayerStatistics.ParamType.CasesOpen);
            return GenerateLoot(c);
        }

        public static CaseReward OpenInstantCase(Case @case)
        {
            if (@case == null || !instantCases.Contains(@case))
            {
                return null;
            }

            instantCases.Remove(@case);
            SaveInstantCases();

            OnCasesAction.Invoke(@case);
            Amplitude.Instance.logEvent("case_open",  new Dictionary<string, object> { { "id", @case.ID } } );
            PlayerStatistics.Add(PlayerStatistics.ParamType.CasesOpen);
            return GenerateLoot(@case);
        }

        private static CaseReward GenerateLoot(Case @case)
        {
            // Each resource entry yields a random amount from Random.Range over MinCount and
            // MaxCount. Experience goes to a random available unit's VacantExperience instead of
            // Money, and UnitName keeps the unit picked for the last experience entry. Every other
            // type is added through Money.Add.
            var loot = new CaseReward();
            if (@case.Resourses != null)
            {
                for (var i = 0; i < @case.Resourses.Length; i++) {
                    var money = new Price
                        {Type = @case.Resourses[i].Type, Value = Random.Range(@case.Resourses[i].MinCount, @case.Resourses[i].MaxCount)};
                    if (money.Type == Money.Param.Experience)
                    {
                        var units = Units.GetAllAvailable();
                        loot.UnitName = units[Random.Range(0, units.Count)].Name;
                    }

                    loot.Money.Add(money);
                    if (money.Type == Money.Param.Experience)
                    {
                        Units.Get(loot.UnitName).VacantExperience += money.Value;
                    }
                    else
                    {
                        Money.Add(money);
                    }
                }
            }
            return loot;
        }

        public static void CaseBoost(CaseRow caseRow)
        {
            // Writes the current rows, so any change already made to a row in the list, such as to
            // its OpenAt, is persisted; it then notifies listeners if the case ID is known.
            SaveCases();

            var c = CaseList.GetCase(caseRow.CaseID);
            if (c != null)
            {
                OnCasesAction.Invoke(c);
            }
        }

        public static void SaveCases()
        {
            // Each row is saved in its ToString form, and the array replaces the whole saved
            // entry.
            var savedCases = new string[cases.Count];
            for (var i = 0; i < cases.Count; i++) {
                savedCases[i] = cases[i].ToString();
            }
            SavePrefs.Set("PlayerCases_Cases", savedCases, true);
            SavePrefs.Save();
        }

        public static void SaveInstantCases()
        {
            var savedInstantCases = new int[instantCases.Count];
            for (var i = 0; i < instantCases.Count; i++) {
                savedInstantCases[i] = instantCases[i].ID;
            }
            SavePrefs.Set("PlayerCases_InstantCases", savedInstantCases, true);
            SavePrefs.Save();
        }
    }
}
