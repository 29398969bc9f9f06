/*
 * A melee weapon: when it shoots, it drives its own unit forward at the weapon's bullet speed on
 * every physics step, and it damages the destroyable objects its trigger touches within the
 * weapon's scatter angle. DoShoot stores the shot parameters and restarts the dash coroutine.
 * OnTriggerEnter acts only while those parameters are set, and the attacked set limits each target
 * to one hit per shot. FinishShoot, registered on OnShootFinish, clears the parameters and the set
 * and nulls the coroutine handle, which ends the dash loop at its next check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Unit
{
    public class NearWeaponObject : WeaponObject
    {
        [SerializeField] private bool resetCooldownOnKill;

        /// <summary>
        /// Targets already damaged during the current shot; FinishShoot empties it so the next shot
        /// can hit them again.
        /// </summary>
        private HashSet<DestroyableObject> attacked = new HashSet<DestroyableObject>();

        private ShootParams shootParams;

        /// <summary>
        /// The dash loop in OffensiveRoutine keeps running only while this handle is non-null.
        /// </summary>
        private Coroutine offensiveRoutine;

        private void Awake()
        {
            // Without this listener the dash loop would not end by itself, and the attacked set
            // would keep blocking targets on later shots.
            OnShootFinish.AddListener(FinishShoot);
        }

        protected override void DoShoot(ShootParams shootParams, int shotIndex)
        {
            this.shootParams = shootParams;

            // Stopping the previous dash before starting another means only one routine pushes the
            // unit at a time.
            if (offensiveRoutine != null)
                StopCoroutine(offensiveRoutine);
            offensiveRoutine = StartCoroutine(OffensiveRoutine());
        }

        protected void FinishShoot()
        {
            shootParams = null;
            attacked.Clear();
            offensiveRoutine = null;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (shootParams == null)
                return;

            DestroyableObject hit = other.GetComponent<DestroyableObject>();
            if (hit == null)
            {
                // This fallback lets a hit on a child collider resolve to the object that owns it.
                var collider = other.GetComponent<DestroyableObjectCollider>();
                if (collider)
                    hit = collider.Object;
            }
            if (!hit || attacked.Contains(hit))
                return;

            // The full angle between the sender's facing and the target is compared with
            // ScatterAngle; with ScatterAngle 60, a target 70 degrees off to the side is skipped.
            float angle = Vector3.Angle(shootParams.sender.transform.forward, hit.transform.position - shootParams.sender.transform.position);
            if (angle > Weapon.ScatterAngle)
                return;

            // The target is recorded before damage is dealt, so any further trigger contacts
            // during the same shot return early.
            attacked.Add(hit);
            hit.Hit(Weapon.GetDamage(shootParams.level), shootParams.sender);

            // IsAlive is read after Hit, so only the blow that kills refills the charge.
            if (resetCooldownOnKill && !hit.IsAlive)
                WeaponController.ResetCooldown(Purpose);
        }

        private IEnumerator OffensiveRoutine()
        {
            WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

            // The direction is fixed when the dash starts; UnitPhysics scales this vector by the
            // MoveSpeed stat before applying it.
            Vector3 velocity = WeaponController.Unit.transform.forward * Weapon.BulletSpeed;
            // When the bullet speed is near zero there is no dash, so the handle is cleared and
            // the routine ends at once.
            if (velocity.sqrMagnitude < 1e-6f)
            {
                offensiveRoutine = null;
                yield break;
            }
            do
            {
                WeaponController.Unit.UnitPhysics.Move(velocity);
                yield return waitForFixedUpdate;
            }
            while (offensiveRoutine != null);
        }
    }
}
