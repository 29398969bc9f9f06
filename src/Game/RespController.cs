using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Unit;

namespace Game
{
    /// <summary>
    /// Places every unit of the match at its team's respawn points and brings a destroyed unit
    /// back at its point after GameInfo.RespDelay.
    /// </summary>
    public class RespController : MonoBehaviour
    {
        private MapInfo mapInfo;

        private readonly Dictionary<DestroyableObject, UnitObject> units = new Dictionary<DestroyableObject, UnitObject>();
        private readonly Dictionary<UnitObject, int> pointIndex = new Dictionary<UnitObject, int>();

        /// <summary>
        /// Only the units present at this call are handled; unit k of a team always uses point k
        /// of that team (cyclic).
        /// </summary>
        public void Init(MapInfo mapInfo)
        {
            this.mapInfo = mapInfo;
            var teamCount = new Dictionary<int, int>();
            for (int i = 0; i < GameInfo.Units.Count; ++i)
            {
                var unit = GameInfo.Units[i];
                var team = unit.UnitController.Team;
                teamCount.TryGetValue(team, out var k);
                teamCount[team] = k + 1;

                units[unit.UnitController] = unit;
                pointIndex[unit] = k;
                unit.UnitController.OnDie.AddListener(OnUnitDie);
                Spawn(unit);
            }
        }

        private void Spawn(UnitObject unit)
        {
            var points = mapInfo.GetRespPoints(unit.UnitController.Team);
            if (points != null && points.Length > 0)
            {
                var point = points[pointIndex[unit] % points.Length];
                unit.transform.SetPositionAndRotation(point.position, point.rotation);
            }
            unit.UnitController.Init();
        }

        private void OnUnitDie(DestroyableObject who, DestroyableObject killer)
        {
            ExplosionController.Show(ExplosionController.ExplosionType.Tank, who.Center);
            if (units.TryGetValue(who, out var unit))
                StartCoroutine(Respawn(unit));
        }

        private IEnumerator Respawn(UnitObject unit)
        {
            yield return new WaitForSeconds(GameInfo.RespDelay);
            Spawn(unit);
        }
    }
}
