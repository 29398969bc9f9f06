/*
 * The unit's health-bearing controller: on each physics step it passes the control delegate's
 * direction to UnitPhysics, and it tracks whether the unit can be seen. A unit is hidden only
 * while it is active, inside a trigger on layer 9, and past the invisibleDelay that follows
 * shooting or being hit. FixedUpdate counts that delay down and changes the renderer's
 * translucency only when visibility flips. Init(UnitObject) must run before the parameterless
 * Init, because Init reads unit.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Game.Unit
{
    public class UnitController : DestroyableObject
    {
        /// <summary>
        /// Returns a world-space movement vector for each step; when no delegate is set, the unit
        /// does not move.
        /// </summary>
        public delegate Vector3 MoveDirection();

        private UnitObject unit;

        private MoveDirection moveDirection;

        private float invisibleDelay;

        private Collider hideCollider;

        private bool invisibleState;

        private Vector3 WorldMoveDirection { get { return moveDirection == null ? Vector3.zero : moveDirection(); } }

        public override void Init()
        {
            if (!initialized)
            {
                // The initialized guard stops these listeners from being added again on later Init
                // calls.
                OnDie.AddListener((DestroyableObject obj, DestroyableObject killer) => unit.UnitPhysics.enabled = false);

                // Each shot reveals the unit for the weapon's InvisibleDelay seconds.
                unit.WeaponController.OnWeaponShoot.AddListener((DestroyableObject obj, Weapon weapon) => invisibleDelay = weapon.InvisibleDelay);
            }
            hideCollider = null;
            invisibleDelay = 0;
            invisibleState = false;
            unit.UnitRenderer.SetInvisible(false);

            base.Init();
            unit.WeaponController.ResetTarget();
            unit.UnitPhysics.enabled = true;

        }

        public void Init(UnitObject tank)
        {
            this.unit = tank;
            // Max health is taken from the stat with whatever modifiers apply at this moment.
            maxHealth = tank.UnitParams[UnitParams.ParamType.Health];
        }

        public void SetControl(MoveDirection moveDirection)
        {
            this.moveDirection = moveDirection;
        }


        private void FixedUpdate()
        {
            // Inside FixedUpdate, Unity's deltaTime equals fixedDeltaTime, so the delay counts
            // down in physics time.
            invisibleDelay -= UnityEngine.Time.deltaTime;
            // The renderer is updated only on a change of state, so materials are not rewritten on
            // every step.
            if (!invisibleState && !IsVisible)
            {
                invisibleState = true;
                unit.UnitRenderer.SetInvisible(true);
            }
            else if (invisibleState && IsVisible)
            {
                invisibleState = false;
                unit.UnitRenderer.SetInvisible(false);
            }
            if (isActive)
                unit.UnitPhysics.Move(WorldMoveDirection);
        }

        public void OnTriggerEnter(Collider other)
        {
            // Only the most recently entered layer-9 trigger is remembered; entering a second one
            // replaces the first.
            if (other.gameObject.layer == 9)
                hideCollider = other;
        }

        private void OnTriggerExit(Collider other)
        {
            // Only leaving the stored cover-layer trigger clears cover.
            if (other.gameObject.layer == 9 && hideCollider == other)
                hideCollider = null;
        }

        /// <summary>
        /// An inactive unit, a unit outside cover, or one whose delay is still above zero counts as
        /// visible.
        /// </summary>
        public bool IsVisible { get { return !isActive || hideCollider == null || invisibleDelay > 0; } }

        public Collider HideCollider { get { return hideCollider; } }

        public override void Hit(float damage, DestroyableObject from)
        {
            base.Hit(damage, from);
            // Taking a hit reveals the unit for 3 seconds.
            invisibleDelay = 3;
        }
    }
}
