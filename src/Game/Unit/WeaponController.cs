/*
 * Keeps a charge counter per weapon purpose that gates shooting. A shot needs at least 1 and
 * spends 1; non-ultimate charges regenerate on each physics step at ComboRegenerationSpeed up to
 * the weapon's combo max. The Ultimate charge grows only from damage this unit deals to other
 * teams while its last shot was not the ultimate. It also resolves aim, either an explicit
 * direction or a prediction that leads the target by its velocity, and each physics step turns the
 * body toward that aim, or along its movement when idle. Init subscribes to the global hit event,
 * and OnDestroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Dordevel;

namespace Game.Unit
{
    using Default.Utils;

    public class WeaponController : MonoBehaviour
    {
        /// <summary>
        /// The lead time is capped at one third of a second however far the target is or however
        /// slow the bullet.
        /// </summary>
        private const float maxAimPredictionTime = 0.33333334f; 

        public readonly UnityEvent<Weapon.Purpose, bool> OnPrepare = new UnityEventPrepare();

        public Event<DestroyableObject, Weapon> OnWeaponShoot = new Event<DestroyableObject, Weapon>();

        public Dictionary<Weapon.Purpose, WeaponObject> WeaponObjects
        {
            get { return Unit.WeaponObjects; }
        }

        public Dictionary<Weapon.Purpose, Weapon> Weapons
        {
            get { return Unit.Weapons; }
        }

        public UnitObject Unit { get; private set; }

        /// <summary>
        /// Only purposes present at Init get an entry; AddCooldown ignores any other purpose, and
        /// Shoot treats it as empty.
        /// </summary>
        private Dictionary<Weapon.Purpose, float> weaponCooldown = new Dictionary<Weapon.Purpose, float>();

        /// <summary>
        /// OnHit reads this to stop hits from ultimate shots from recharging the Ultimate.
        /// </summary>
        private Weapon.Purpose lastShootPurpose;

        private Rigidbody targetBody;

        private Transform target;

        /// <summary>
        /// The setter caches the target's Rigidbody for TargetVelocity; a null target clears the
        /// cache.
        /// </summary>
        public Transform Target { get => target; 
            set { target = value;
                targetBody = target ? target.GetComponent<Rigidbody>() : null;
            } 
        }

        public Vector3 TargetVelocity { get => targetBody ? targetBody.velocity : Vector3.zero; }
        /// <summary>
        /// With no target, the aim point is 10 units ahead along Forward, so automatic aim points
        /// straight ahead.
        /// </summary>
        public Vector3 TargetPosition { get => Target ? Target.position : transform.position + Unit.UnitPhysics.Forward * 10; }

        private Vector3 aimDirection;

        /// <summary>
        /// A stored direction with squared length under 0.01 (length under 0.1) switches to
        /// automatic prediction, so passing a zero vector to Shoot means auto-aim.
        /// </summary>
        public Vector3 AimDirection { get => AutoAim ? PredictAimDirection(CurrentWeaponPurpose) : aimDirection; set
            {
                aimDirection = value;
                // Y is zeroed before the AutoAim test, so an aim that points straight up or down
                // counts as automatic.
                aimDirection.y = 0;
            }
        }

        public Vector3 PredictAimDirection(Weapon.Purpose purpose)
        {
            Weapon weapon = GetWeapon(purpose);
            // With no weapon for this purpose, the aim goes straight at the target with no lead.
            if (weapon == null)
                return TargetPosition - transform.position;
            Vector3 dir = TargetPosition - transform.position;
            // For example, a target 20 units away with bullet speed 40 gives 0.5, capped to 0.333;
            // a target velocity of (3,0,0) then adds (1,0,0) to the direction.
            float aimTime = Mathf.Min(maxAimPredictionTime, dir.magnitude / weapon.BulletSpeed);
            return dir + TargetVelocity * aimTime;
        }

        private bool AutoAim { get => aimDirection.sqrMagnitude < 1e-2f; }


        private bool isPreparing;

        private float timeSincePrepare;

        public Weapon.Purpose CurrentWeaponPurpose { get; private set; }

        public Weapon GetWeapon(Weapon.Purpose purpose)
        {
            return Unit.GetWeapon(purpose);
        }

        public void Init(UnitObject unit)
        {
            this.Unit = unit;

            weaponCooldown.Clear();
            foreach (KeyValuePair<Weapon.Purpose, Weapon> wi in unit.Weapons)
                weaponCooldown.Add(wi.Key, wi.Key == Weapon.Purpose.Basic ? wi.Value.GetComboMax(unit.Level) : 0);

            GameInfo.OnHit.AddListener(OnHit);

            // Assigning Target to itself runs the setter, which refreshes the cached Rigidbody.
            Target = Target;
        }

        private void OnDestroy()
        {
            GameInfo.OnHit.RemoveListener(OnHit);
        }

        private void FixedUpdate()
        {
            // The Ultimate is skipped here because its charge comes only from OnHit.
            foreach (var wi in Unit.Weapons)
                if (wi.Key != Weapon.Purpose.Ultimate)
                    AddCooldown(wi.Key, Time.fixedDeltaTime * wi.Value.ComboRegenerationSpeed);

            // An inactive unit drops its target on every step.
            if (!Unit.UnitController.IsActive)
                Target = null;

            timeSincePrepare += Time.fixedDeltaTime;

            // The unit faces its aim when aiming manually, when it has a target, while preparing,
            // or for 1 second after PrepareWeapon. Otherwise it faces its current velocity, so an
            // idle unit looks where it moves.
            var direction = !AutoAim || Target || isPreparing || timeSincePrepare < 1 ? 
                AimDirection : Unit.UnitPhysics.Body.velocity;

            // Zero-length directions are skipped because LookRotation cannot build a rotation from
            // them.
            if (direction.sqrMagnitude > 1e-6f)
                Unit.UnitPhysics.Look(direction);
        }

        public void PrepareWeapon(Weapon.Purpose purpose, bool prepare)
        {
            // The purpose, flag and timer are updated before the null check, so aim and facing
            // follow the purpose even when it has no weapon object.
            CurrentWeaponPurpose = purpose;
            isPreparing = prepare;
            timeSincePrepare = 0;

            WeaponObject weaponObject = Unit.GetWeaponObject(purpose);
            if (weaponObject == null)
                return;
            weaponObject.Prepare(prepare);

            OnPrepare.Invoke(purpose, prepare);
        }

        public void Shoot(Weapon.Purpose purpose, Vector3 worldAimDirection)
        {
            // The purpose and aim are recorded before any gate, so even a blocked shot changes aim
            // and the purpose that OnHit checks.
            CurrentWeaponPurpose = lastShootPurpose = purpose;
            AimDirection = worldAimDirection;

            if (!Unit.UnitController.IsActive)
                return;

            // A missing entry or a fractional charge such as 0.7 blocks the shot; the "empty"
            // sound plays only for the player's unit.
            if (!weaponCooldown.TryGetValue(purpose, out var amount) || amount < 1)
            {
                if (Unit == GameInfo.PlayerUnit)
                    SoundManager.Play("empty");
                return;
            }

            var weaponObject = Unit.GetWeaponObject(purpose);
            if (weaponObject == null)
                return;

            var weapon = Unit.GetWeapon(purpose);
            if (weapon == null)
                return;

            weaponObject.Shoot(Unit.UnitController, Unit.UnitController.Team, Unit.UnitParams);
            // The charge is spent after the weapon fires, based on the amount read above: 2.4
            // becomes 1.4.
            weaponCooldown[purpose] = amount - 1;

            OnWeaponShoot.Invoke(Unit.UnitController, weapon);
        }

        public float GetCooldown(Weapon.Purpose purpose)
        {
            return weaponCooldown.TryGetValue(purpose, out var val) ? val : 0;
        }

        public void ResetCooldown(Weapon.Purpose purpose)
        {
            // Refills to the level's combo max; NearWeaponObject calls this on a kill.
            weaponCooldown[purpose] = Weapons[purpose].GetComboMax(Unit.Level);
        }

        public void AddCooldown(Weapon.Purpose purpose, float delta)
        {
            if (weaponCooldown.TryGetValue(purpose, out var amount))
                weaponCooldown[purpose] = Mathf.Clamp(amount + delta, 0, Weapons[purpose].GetComboMax(Unit.Level));
        }

        public Vector3 GetHitPosition()
        {
            var weaponObject = Unit.GetWeaponObject(Weapon.Purpose.Basic);
            // Casts 100 units along the basic weapon's shoot point against the layers in the mask.
            var raycasts = Physics.RaycastAll(weaponObject.ShootPoint.position, weaponObject.ShootPoint.forward, 100, 5121);
            if (raycasts != null && raycasts.Length > 0)
            {
                // RaycastAll returns hits in no guaranteed order, so they are sorted before being
                // walked.
                Default.Utils.Utils.SortRaycastResult(raycasts);
                for (int i = 0; i < raycasts.Length; i++)
                {
                    var destroyableObject = raycasts[i].collider.gameObject.GetComponent<DestroyableObject>();
                    if (destroyableObject == null)
                    {
                        var destroyableCollider = raycasts[i].collider.gameObject.GetComponent<DestroyableObjectCollider>();
                        if (destroyableCollider != null)
                            destroyableObject = destroyableCollider.Object;
                    }
                    // Hits on this unit itself, and on same-team objects on layer 12, are passed
                    // over; the first other hit is returned, including plain scenery that has no
                    // DestroyableObject.
                    if (destroyableObject != null &&
                        (destroyableObject == Unit.UnitController ||
                        (destroyableObject.gameObject.layer == 12 && destroyableObject.Team == Unit.UnitController.Team)))
                        continue;
                    return raycasts[i].point;
                }
            }
            // If nothing qualifies, the point 100 units straight ahead is used.
            return weaponObject.ShootPoint.position + weaponObject.ShootPoint.forward * 100;
        }

        public Vector3 GetTargetPosition()
        {
            return TargetPosition;
        }

        public void ResetTarget()
        {
            Target = null;
        }

        private void OnHit(DestroyableObject victim, DestroyableObject damager, float damage)
        {
            // Only damage this unit deals to a victim on another team, while its last shot was not
            // the ultimate, recharges the Ultimate.
            if (damager == Unit.UnitController && victim && victim.Team != Unit.UnitController.Team && lastShootPurpose != Weapon.Purpose.Ultimate)
            {
                var w = GetWeapon(Weapon.Purpose.Ultimate);
                // The full state is captured before adding so the sound plays only when the charge
                // crosses the max. For example, with max 100 and charge 95, damage 10 at speed 1
                // clamps the charge to 100 and plays the sound once; later hits find it already
                // full.
                var isFull = weaponCooldown[Weapon.Purpose.Ultimate] >= w.GetComboMax(Unit.Level);

                AddCooldown(Weapon.Purpose.Ultimate, damage * w.ComboRegenerationSpeed);

                if (Unit == GameInfo.PlayerUnit && !isFull && weaponCooldown[Weapon.Purpose.Ultimate] >= w.GetComboMax(Unit.Level))
                    SoundManager.Play("ult");
            }
        }

        public float GetComboMax(Weapon.Purpose purpose)
        {
            if (Weapons.ContainsKey(purpose))
                return Weapons[purpose].GetComboMax(Unit.Level);
            return 0;
        }

        private void OnDrawGizmosSelected()
        {
            Vector3 offset = Vector3.up * 2;
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position + offset, TargetPosition + offset);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(TargetPosition + offset, transform.position + AimDirection + offset);
            Gizmos.color = (Color.yellow + Color.red) * 0.5f;
            Gizmos.DrawLine(transform.position + offset, transform.position + AimDirection + offset);
        }

        /// <summary>
        /// A concrete non-generic subclass, used to create the OnPrepare instance.
        /// </summary>
        private class UnityEventPrepare : UnityEvent<Weapon.Purpose, bool>
        {
        }
    }
}
