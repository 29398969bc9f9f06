/*
 * Tracks which units stand inside a capture point's trigger. Entering adds a unit once and raises
 * its team's count. Leaving or dying removes the unit and lowers the count, and each such event
 * raises OnUnitsChange with the per-team dictionary. Init must run after all units are in
 * GameInfo, since it creates a zero count for each team found there and hooks each unit's death.
 * SetOwner recolours the point's renderers for the owning team.
 */
using Game.Unit;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Default.Utils;
using UnityEngine.Events;

namespace Game
{
    public class HoldPointController : MonoBehaviour
    {
        [SerializeField]
        private MeshRenderer[] pointOwnerRenderer;
        [SerializeField]
        private Color defaultColor;
        [SerializeField]
        private Color[] teamColors;

        private List<UnitController> unitsOnPoint;
        /// <summary>
        /// Maps a team id to how many of its units are inside the trigger. The same dictionary
        /// instance is handed to listeners on every change.
        /// </summary>
        private Dictionary<int, int> teamsOnPoint;

        public readonly Event<Dictionary<int, int>> OnUnitsChange = new Event<Dictionary<int, int>>();


        public void Init()
        {
            unitsOnPoint = new List<UnitController>();
            teamsOnPoint = new Dictionary<int, int>();
            for (int i = 0; i < GameInfo.Units.Count; ++i)
            {
                GameInfo.Units[i].UnitController.OnDie.AddListener(OnUnitDie);
                if (!teamsOnPoint.ContainsKey(GameInfo.Units[i].UnitController.Team)) teamsOnPoint.Add(GameInfo.Units[i].UnitController.Team, 0);
            }
        }

        public void SetOwner(int teamId)
        {
            // Out-of-range ids get defaultColor. A valid id is coloured by side, not by index:
            // teamColors[0] for the player's team and teamColors[1] for any other. Example: with
            // two colours and the player on team 1, SetOwner(1) uses teamColors[0].
            var color = teamId < 0 || teamId >= teamColors.Length
                ? defaultColor : teamColors[teamId == GameInfo.PlayerUnit.UnitController.Team ? 0 : 1];
            for (int i = 0; i < pointOwnerRenderer.Length; ++i)
            {
                // Reading .material gives each renderer its own material instance, so other
                // objects sharing the asset keep their colour.
                pointOwnerRenderer[i].material.color = color;
            }
        }

        private void OnUnitDie(DestroyableObject who, DestroyableObject from)
        {
            var unit = who as UnitController;          
            if (unit == null) return;
            // Only units counted as on the point lower a count, but OnUnitsChange is raised for
            // every death.
            if (unitsOnPoint.Contains(unit))
            {
                unitsOnPoint.Remove(unit);
                teamsOnPoint[unit.Team]--;
            }

            OnUnitsChange.Invoke(teamsOnPoint);
        }

        //Юнит заходит в точку
        private void OnTriggerEnter(Collider other)
        {
            var unit = GetUnit(other);
            if (unit == null) return;
            if (!unitsOnPoint.Contains(unit))
            {
                unitsOnPoint.Add(unit);
                // The team's entry is read without a check, so Init must have added it.
                teamsOnPoint[unit.Team]++;
            }

            OnUnitsChange.Invoke(teamsOnPoint);
        }

        //Юнит выходит из точки 
        private void OnTriggerExit(Collider other)
        {
            var unit = GetUnit(other);
            if (unit == null) return;
            if (unitsOnPoint.Contains(unit))
            {
                unitsOnPoint.Remove(unit);
                teamsOnPoint[unit.Team]--;
            }

            OnUnitsChange.Invoke(teamsOnPoint);
        }

        /// <summary>
        /// Resolves the UnitController from the collider itself or through a
        /// DestroyableObjectCollider's Object. Other colliders give null and are ignored.
        /// </summary>
        private UnitController GetUnit(Collider collider)
        {
            var unit = collider.GetComponent<UnitController>();
            if (unit == null)
            {
                var meshCollider = collider.GetComponent<DestroyableObjectCollider>();
                if (meshCollider != null)
                    unit = meshCollider.Object as UnitController;
            }

            return unit;
        }

        private void CheckUnits()
        {
            for (int i = 0; i < GameInfo.Units.Count; ++i)
            {
            }
        }
    }
}
