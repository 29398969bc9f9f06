/*
 * Moves a launched bullet in a straight line each physics step, raycasting ahead over that step's
 * length before moving it. Launch stores the per-shot state and activates the pooled object.
 * FixedUpdate then advances it and takes the nearest solid hit that is not on the shooter's team.
 * On a hit it deactivates the bullet, applies damage through HitTarget and shows a bullet
 * explosion. Deactivation is what hands the bullet back to BulletController, which reuses inactive
 * bullets.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A pooled bullet: flies straight at its speed up to its range; the first solid collider on its
    /// way stops it, and an enemy it belongs to takes the weapon's damage.
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        /// <summary>
        /// Layers 0, 10 and 12: the map and the units' hulls.
        /// </summary>
        private const int hitMask = 5121;

        private int level;
        private int team;
        private float speed;
        private float distanceLeft;
        private Weapon weapon;
        private DestroyableObject sender;

        public void Launch(Vector3 position, Vector3 direction, int level, int team, float speed, float range, Weapon weapon, DestroyableObject sender)
        {
            this.level = level;
            this.team = team;
            this.speed = speed;
            this.weapon = weapon;
            this.sender = sender;
            distanceLeft = range;
            // The vertical component is dropped before normalizing, so every bullet flies level
            // whatever the aim's pitch.
            direction.y = 0;
            transform.SetPositionAndRotation(position, Quaternion.LookRotation(direction.normalized));
            gameObject.SetActive(true);
        }

        private void FixedUpdate()
        {
            // In FixedUpdate, Time.deltaTime gives the fixed step, and the clamp makes the last
            // step end exactly at the range: at speed 50 and a step of 0.02 the bullet moves 1,
            // but with 0.4 left it moves only 0.4.
            float step = Mathf.Min(speed * Time.deltaTime, distanceLeft);
            Vector3 position = transform.position;
            Vector3 direction = transform.forward;

            float nearest = float.MaxValue;
            RaycastHit hit = default;
            DestroyableObject victim = null;
            // RaycastAll returns hits in no set order, so the loop keeps the smallest distance
            // itself.
            foreach (var h in Physics.RaycastAll(position, direction, step, hitMask))
            {
                if (h.collider.isTrigger || h.distance >= nearest)
                    continue;
                var target = GetObject(h.collider);
                // Own team's units are flown through.
                if (target != null && target.Team == team)
                    continue;
                nearest = h.distance;
                hit = h;
                victim = target;
            }

            // A hit with no DestroyableObject behind it, such as the map, still stops the bullet
            // and explodes, but deals no damage.
            if (nearest < float.MaxValue)
            {
                gameObject.SetActive(false);
                if (victim != null)
                    HitTarget(victim);
                ExplosionController.Show(ExplosionController.ExplosionType.Bullet, hit.point);
                return;
            }

            transform.position = position + direction * step;
            distanceLeft -= step;
            if (distanceLeft <= 0)
                gameObject.SetActive(false);
        }

        private void HitTarget(DestroyableObject victim)
        {
            // The weapon's damage at the shot's level is multiplied by the sending unit's Damage
            // param; a sender that is not a UnitBase, or has been destroyed, gets the bare weapon
            // damage.
            float damage = weapon.GetDamage(level);
            var unit = sender ? sender.GetComponent<Unit.UnitBase>() : null;
            if (unit != null)
                damage *= unit.UnitParams[Unit.UnitParams.ParamType.Damage];

            // Only senders already registered in GameInfo.Hits are counted.
            if (sender != null && GameInfo.Hits.ContainsKey(sender))
                GameInfo.Hits[sender]++;
            victim.Hit(damage, sender);
        }

        /// <summary>
        /// Returns the collider's own DestroyableObject, or else the owner reached through a
        /// DestroyableObjectCollider, or null for scenery.
        /// </summary>
        private static DestroyableObject GetObject(Collider collider)
        {
            var target = collider.GetComponent<DestroyableObject>();
            if (target == null)
            {
                var targetCollider = collider.GetComponent<DestroyableObjectCollider>();
                if (targetCollider != null)
                    target = targetCollider.Object;
            }
            return target;
        }
    }
}
