using System.Collections.Generic;
using UnityEngine;
using Game.Unit;

namespace Game
{
    /// <summary>
    /// Keeps, per team, the list of enemy units that team sees: an enemy is seen when it is
    /// active and alive, and either out of cover or close to a living unit of the team. The lists
    /// are rebuilt on a timer from the unit list given to Start, which is kept, not copied.
    /// </summary>
    public static class VisibilityController
    {
        public const float UpdateInterval = 0.25f;
        public const float NearDistance = 4f;
        public const float PersonalDistance = 22f;

        private static List<UnitObject> units;
        private static readonly Dictionary<int, List<UnitObject>> teamVisible = new Dictionary<int, List<UnitObject>>();
        private static Updater updater;

        private class Updater : MonoBehaviour
        {
            private float timer;

            private void Update()
            {
                timer -= Time.deltaTime;
                if (timer > 0) return;
                timer = UpdateInterval;
                Refresh();
            }
        }

        public static void Reset()
        {
            units = null;
            teamVisible.Clear();
            if (updater != null) Object.Destroy(updater.gameObject);
            updater = null;
        }

        public static void Start(List<UnitObject> units)
        {
            VisibilityController.units = units;
            if (updater == null) updater = new GameObject("VisibilityController").AddComponent<Updater>();
            Refresh();
        }

        /// <summary>
        /// The enemies of team that the team sees; the same list object is refilled on each update.
        /// </summary>
        public static List<UnitObject> GetTeamVisible(int team)
        {
            if (!teamVisible.TryGetValue(team, out var list))
            {
                list = new List<UnitObject>();
                teamVisible.Add(team, list);
            }
            return list;
        }

        /// <summary>
        /// The enemies the team of this unit sees within PersonalDistance of the unit.
        /// </summary>
        public static List<UnitObject> GetPersonalVisible(UnitObject unit)
        {
            var ret = new List<UnitObject>();
            var visible = GetTeamVisible(unit.UnitController.Team);
            for (int i = 0; i < visible.Count; ++i)
            {
                if ((visible[i].UnitController.Center - unit.UnitController.Center).sqrMagnitude <= PersonalDistance * PersonalDistance)
                    ret.Add(visible[i]);
            }
            return ret;
        }

        private static void Refresh()
        {
            if (units == null) return;
            for (int i = 0; i < units.Count; ++i)
                if (IsPresent(units[i])) GetTeamVisible(units[i].UnitController.Team);

            foreach (var pair in teamVisible)
            {
                pair.Value.Clear();
                for (int i = 0; i < units.Count; ++i)
                {
                    var enemy = units[i];
                    if (IsPresent(enemy) && enemy.UnitController.Team != pair.Key && Sees(pair.Key, enemy))
                        pair.Value.Add(enemy);
                }
            }
        }

        private static bool IsPresent(UnitObject unit)
        {
            return unit != null && unit.gameObject.activeInHierarchy && unit.UnitController != null;
        }

        private static bool Sees(int team, UnitObject enemy)
        {
            var target = enemy.UnitController;
            if (!target.IsActive || !target.IsAlive) return false;
            if (target.IsVisible) return true;
            for (int i = 0; i < units.Count; ++i)
            {
                var unit = units[i];
                if (!IsPresent(unit) || unit.UnitController.Team != team || !unit.UnitController.IsActive || !unit.UnitController.IsAlive)
                    continue;
                if ((unit.UnitController.Center - target.Center).sqrMagnitude <= NearDistance * NearDistance)
                    return true;
            }
            return false;
        }
    }
}
