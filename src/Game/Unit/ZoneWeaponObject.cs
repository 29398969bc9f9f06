using UnityEngine;

namespace Game.Unit
{
    /// <summary>
    /// Places its zone (heal spot, mine) at the shoot point, in the shooter's team.
    /// </summary>
    public class ZoneWeaponObject : WeaponObject
    {
        [SerializeField] private ZoneObject zonePrefab;

        protected override void DoShoot(ShootParams shootParams, int shotIndex)
        {
            Instantiate(zonePrefab, ShootPoint.position, Quaternion.identity).Place(shootParams.sender, shootParams.team, shootParams.level, Weapon);
        }
    }
}
