/*
 * A shield weapon that works while it is prepared rather than when it is shot. Preparing it
 * subscribes to the unit's hit event and starts a routine that drains the weapon's charge on each
 * physics step; unpreparing undoes both. While it is subscribed and ignoreHits is set, positive
 * damage is healed straight back. When the remaining charge is one physics step or less, the
 * routine unprepares the shield itself, and an assigned animator follows the prepared state.
 */
using System.Collections;
using UnityEngine;

namespace Game.Unit
{
    public class ShieldObject : WeaponObject
    {
        [SerializeField] private ShieldAnimator animator;

        [SerializeField] private bool ignoreHits;

        private Coroutine usageRoutine;

        private void Awake()
        {
            enabled = false;
        }

        public override void Prepare(bool prepare)
        {
            base.Prepare(prepare);

            if (prepare)
            {
                WeaponController.Unit.UnitController.OnHit.AddListener(OnHit); 
                if (usageRoutine != null)
                    StopCoroutine(usageRoutine);
                // The running routine is restarted, so preparing twice never leaves two drains
                // running.
                usageRoutine = StartCoroutine(UsageRoutine());
            }
            else
            {
                WeaponController.Unit.UnitController.OnHit.RemoveListener(OnHit);
                if (usageRoutine != null)
                    StopCoroutine(usageRoutine);
                usageRoutine = null;
            }

            if (animator)
                animator.IsShowing = prepare;
        }





        protected override void DoShoot(ShootParams shootParams, int shotIndex)
        {
        }

        private void OnHit(DestroyableObject victim, DestroyableObject damager, float damage)
        {
            // The amount healed equals the damage taken, and the victim is passed as its own
            // healer.
            if (ignoreHits && damage > 0)
                victim.Heal(damage, victim, false);
        }

        private IEnumerator UsageRoutine()
        {
            while (WeaponController.GetCooldown(Purpose) > Time.fixedDeltaTime)
            {
                // Each step subtracts fixedDeltaTime × (1 + ComboRegenerationSpeed). If
                // WeaponController.FixedUpdate also regenerates this purpose, the two cancel
                // except for fixedDeltaTime, so a charge of 3 at 0.02 per step lasts 150 steps,
                // about 3 seconds.
                WeaponController.AddCooldown(Purpose, -Time.fixedDeltaTime * (1 + Weapon.ComboRegenerationSpeed));
                yield return waitForFixedUpdate;
            }
            // The handle is cleared first so that Prepare(false) does not call StopCoroutine on
            // the routine that is calling it.
            usageRoutine = null;
            Prepare(false);
        }

    }
}
