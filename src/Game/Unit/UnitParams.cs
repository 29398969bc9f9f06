/*
 * Works out a unit's stats as base × multiplier + additive for each parameter type, and stores
 * only modifiers that differ from their neutral values. Only Health and MoveSpeed have base
 * values; every other type reads a base of 1. A timed bonus adds its values to the multipliers and
 * is recorded with its wall-clock start time. Refresh removes any bonus older than its Time in
 * seconds and subtracts its values back out.
 */
using Default.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Unit
{
    public class UnitParams
    {
        [Serializable]
        public class ParamValue
        {
            public ParamType Type;
            public float Value;
        }

        [Serializable]
        public class Bonus
        {
            public ParamValue[] Values;
            public float Time;
        }

        public enum ParamType
        {
            Health,
            MoveSpeed,
            Damage,
            Range
        }

        private readonly Dictionary<ParamType, float> initials = new Dictionary<ParamType, float>();

        private readonly Dictionary<ParamType, float> multipliers = new Dictionary<ParamType, float>();

        private readonly Dictionary<ParamType, float> additives = new Dictionary<ParamType, float>();

        private List<ValuePair<Bonus, DateTime>> bonusList = new List<ValuePair<Bonus, DateTime>>();

        public UnitParams(Data.UnitsInfo.Unit unit, int level)
        {
            initials[ParamType.Health] = unit.GetHealth(level);
            initials[ParamType.MoveSpeed] = unit.MoveSpeed;
        }

        /// <summary>
        /// For example, a MoveSpeed base of 5 with multiplier 1.2 and additive 1 gives 7; Damage
        /// with multiplier 1.5 and no base gives 1.5.
        /// </summary>
        public float this[ParamType param] { get { return Modify(initials.TryGetValue(param, out var val) ? val : 1, param); } }

        public float Modify(float initialValue, ParamType param) { return initialValue * GetMultiplier(param) + GetAdditive(param); }

        public void SetMultiplier(ParamType param, float ratio)
        {
            // A ratio within 1e-6 of 1 removes the entry, so adding and then removing a bonus
            // leaves no leftover key.
            if (Mathf.Abs(ratio - 1) < 1e-6f)
                multipliers.Remove(param);
            else
                multipliers[param] = ratio;
        }

        public float GetMultiplier(ParamType param) { return multipliers.TryGetValue(param, out var val) ? val : 1; }

        public void SetAdditive(ParamType param, float amount)
        {
            if (Mathf.Abs(amount) < 1e-6f)
                additives.Remove(param);
            else
                additives[param] = amount;
        }

        public float GetAdditive(ParamType param) { return additives.TryGetValue(param, out var val) ? val : 0; }

        public void AddBonus(Bonus bonus)
        {
            bonusList.Add(new ValuePair<Bonus, DateTime>(bonus, DateTime.Now));
            for (int i = 0; i < bonus.Values.Length; i++)
            {
                var b = bonus.Values[i];
                // Bonuses stack by addition: two +0.2 MoveSpeed bonuses give a multiplier of 1.4,
                // not 1.44.
                SetMultiplier(b.Type, GetMultiplier(b.Type) + b.Value);
            }
        }

        private void RemoveBonus(Bonus bonus)
        {
            for (int i = 0; i < bonusList.Count; i++)
            {
                // Matches by reference and removes only the first match, so a bonus added twice
                // needs two removals.
                if (bonusList[i].Key == bonus)
                {
                    RemoveBonus(i);
                    return;
                }
            }
        }

        private void RemoveBonus(int id)
        {
            for (int i = 0; i < bonusList[id].Key.Values.Length; i++)
            {
                var b = bonusList[id].Key.Values[i];
                // Subtracting the same value returns the multiplier to its earlier sum, and the
                // entry is dropped again once it is back near 1.
                SetMultiplier(b.Type, GetMultiplier(b.Type) - b.Value);
            }
            bonusList.RemoveAt(id);
        }

        public void Refresh()
        {
            var now = DateTime.Now;
            for (int i = 0; i < bonusList.Count; i++)
            {
                // DateTime.Now is wall-clock time, so a bonus with Time 10 expires at the first
                // Refresh that runs more than 10 real seconds after it was added, whatever
                // Time.timeScale is.
                if ((now - bonusList[i].Value).TotalSeconds > bonusList[i].Key.Time)
                {
                    RemoveBonus(i);
                    // RemoveAt shifts the later entries down, so the index steps back to check the
                    // one that moved into this slot.
                    i--;
                }
            }
        }



    }
}
