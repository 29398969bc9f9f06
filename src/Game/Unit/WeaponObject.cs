using System.Collections;
using Data;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Unit
{
    /// <summary>
    /// Base of every weapon prefab: Shoot waits the aim delay, fires BurstVolume shots spaced by
    /// BurstDelay through DoShoot, and raises OnShootFinish after ShotDuration.
    /// </summary>
    public abstract class WeaponObject : MonoBehaviour
    {
        protected static readonly WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

        /// <summary>
        /// The WeaponList ID of this weapon's stats.
        /// </summary>
        [SerializeField] private int weaponId;

        [SerializeField] protected BulletController.BulletType bulletsType;

        public Transform ShootPoint;

        public UnityEvent OnShootFinish = new UnityEvent();

        public WeaponController WeaponController { get; private set; }

        public Weapon Weapon { get; private set; }

        public Weapon.Purpose Purpose { get; private set; }

        /// <summary>
        /// Called by UnitBase when the weapon is mounted: takes the stats from WeaponList.
        /// </summary>
        public void Init(Weapon.Purpose purpose)
        {
            Purpose = purpose;
            Weapon = WeaponList.GetWeapon(weaponId);
        }

        public void Init(WeaponController weaponController)
        {
            WeaponController = weaponController;
        }

        public virtual void Prepare(bool prepare)
        {
        }

        public void Shoot(DestroyableObject sender, int team, UnitParams unitParams)
        {
            var shootParams = new ShootParams
            {
                sender = sender,
                team = team,
                level = WeaponController.Unit.Level,
                bulletSpeed = Weapon.BulletSpeed,
                range = unitParams.Modify(Weapon.Range, UnitParams.ParamType.Range)
            };
            StartCoroutine(ShootRoutine(shootParams));
        }

        private IEnumerator ShootRoutine(ShootParams shootParams)
        {
            if (Weapon.AimDelay > 0)
                yield return new WaitForSeconds(Weapon.AimDelay);

            for (int i = 0; i < Weapon.BurstVolume; i++)
            {
                if (i > 0 && Weapon.BurstDelay > 0)
                    yield return new WaitForSeconds(Weapon.BurstDelay);
                DoShoot(shootParams, i);
            }

            if (Weapon.ShotDuration > 0)
                yield return new WaitForSeconds(Weapon.ShotDuration);
            OnShootFinish.Invoke();
        }

        protected abstract void DoShoot(ShootParams shootParams, int shotIndex);

        /// <summary>
        /// Turns the direction about the vertical axis by angle degrees.
        /// </summary>
        public Vector3 ScatterDirection(Vector3 direction, float angle)
        {
            return Quaternion.Euler(0, angle, 0) * direction;
        }
    }
}
