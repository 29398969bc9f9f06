/*
 * Static statistics for the whole match. AddUnit registers a unit, creates zeroed counters keyed
 * by its UnitController and subscribes to its hit, death and shot events. Those events update
 * kills, deaths, damage, shots and per-team kills, and are re-raised through OnKill, OnHit and
 * OnScoreChange. Reset clears every collection but leaves event listeners, RespDelay and
 * PlayerUnit untouched.
 */
using System.Collections.Generic;
using UnityEngine;

using Default.Utils;

namespace Game
{
    public static class GameInfo
    {
        public static readonly Event<int> OnScoreChange = new Event<int>();
        public static readonly Event<DestroyableObject, DestroyableObject> OnKill = new Event<DestroyableObject, DestroyableObject>();
        public static readonly Event<DestroyableObject, DestroyableObject, float> OnHit = new Event<DestroyableObject, DestroyableObject, float>();

        public static readonly List<Unit.UnitObject> Units = new List<Unit.UnitObject>();
        public static readonly Dictionary<DestroyableObject, int> Kills = new Dictionary<DestroyableObject, int>();
        public static readonly Dictionary<DestroyableObject, int> Deaths = new Dictionary<DestroyableObject, int>();
        public static readonly Dictionary<DestroyableObject, float> DamageDone = new Dictionary<DestroyableObject, float>();
        public static readonly Dictionary<DestroyableObject, float> DamageTaken = new Dictionary<DestroyableObject, float>();
        public static readonly Dictionary<DestroyableObject, int> Shots = new Dictionary<DestroyableObject, int>();
        public static readonly Dictionary<DestroyableObject, int> Hits = new Dictionary<DestroyableObject, int>();
        public static readonly Dictionary<int, int> TeamKills = new Dictionary<int, int>();
        /// <summary>
        /// GameSceneInitializer sets this to 5 at each scene start, and Reset leaves it alone.
        /// </summary>
        public static float RespDelay = 5f;

        public static Unit.UnitObject PlayerUnit;

        public static void Reset()
        {
            Units.Clear();
            Kills.Clear();
            Deaths.Clear();
            DamageDone.Clear();
            DamageTaken.Clear();
            Shots.Clear();
            Hits.Clear();
            TeamKills.Clear();
        }

        public static void AddUnit(Unit.UnitObject unit)
        {
            Units.Add(unit);

            // Dictionary.Add throws if the same controller is registered twice without a Reset in
            // between.
            Kills.Add(unit.UnitController, 0);
            Deaths.Add(unit.UnitController, 0);
            DamageDone.Add(unit.UnitController, 0);
            DamageTaken.Add(unit.UnitController, 0);
            Shots.Add(unit.UnitController, 0);
            Hits.Add(unit.UnitController, 0);
            // Team counters are shared, so only the first unit of a team creates one.
            if (!TeamKills.ContainsKey(unit.UnitController.Team)) TeamKills.Add(unit.UnitController.Team, 0);

            unit.UnitController.OnHit.AddListener(OnTankHit);
            unit.UnitController.OnDie.AddListener(OnTankKill);
            unit.WeaponController.OnWeaponShoot.AddListener(OnWeaponShot);
        }

        public static void OnTankKill(DestroyableObject who, DestroyableObject from)
        {
            // Null or unregistered victims and killers are skipped, but OnKill is still raised for
            // every death.
            if (who != null && Deaths.ContainsKey(who)) Deaths[who]++;
            if (from != null && Kills.ContainsKey(from))
            {
                Kills[from]++;
                // Example: a registered team-1 unit kills a team-0 unit; Kills for the killer and
                // TeamKills[1] each rise by one, and OnScoreChange carries 1. The team entry
                // exists because AddUnit created it.
                TeamKills[from.Team]++;
                OnScoreChange.Invoke(from.Team);
            }
            OnKill.Invoke(who, from);
        }

        public static void OnTankHit(DestroyableObject who, DestroyableObject from, float damage)
        {
            // Damage is summed as given, once against the victim and once for the attacker.
            if (who != null && DamageTaken.ContainsKey(who)) DamageTaken[who] += damage;
            if (from != null && DamageDone.ContainsKey(from)) DamageDone[from] += damage;
            OnHit.Invoke(who, from, damage);
        }

        public static void OnWeaponShot(DestroyableObject who, Weapon what)
        {
            // The indexer reads an existing entry, so the shooter must be a registered unit.
            if (who != null)
            Shots[who]++;
        }
    }
}
