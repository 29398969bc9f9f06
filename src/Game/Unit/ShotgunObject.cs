/*
 * Each shot of a burst launches one bullet, and the shots are spread evenly across the weapon's
 * scatter angle around the aim direction.
 */
using UnityEngine;
using UnityEngine.Events;
using Dordevel;

namespace Game.Unit
{
    public class ShotgunObject : WeaponObject
    {
        protected override void DoShoot(ShootParams shootParams, int shotIndex)
        {
            // With BurstVolume 5 and ScatterAngle 40, shot indices 0 to 4 give t values of 0,
            // 0.25, 0.5, 0.75 and 1, and angles of -20, -10, 0, 10 and 20.
            float t = shotIndex / (float)(Weapon.BurstVolume - 1);
            float angle = Weapon.ScatterAngle * (t - 0.5f);
            BulletController.Launch(bulletsType, ShootPoint.position, ScatterDirection(WeaponController.AimDirection, angle),
                shootParams.level, shootParams.team, shootParams.bulletSpeed, shootParams.range, Weapon, shootParams.sender);
        }

    }
}
