/*
 * Zone that, when its base class reports a new target, spawns a copy of the affector prefab as a
 * child of that target and initialises it with this zone's Level, Weapon and sender. With
 * affectOnce set, the zone dies right after its first target. When it dies, it may spawn an
 * explosion effect at its own position.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    public class AffectorZoneObject : ZoneObject
    {
        [SerializeField]
        private Unit.Affector affector;
        [SerializeField]
        private GameObject explosionPrefab;
        [SerializeField]
        private bool affectOnce = true;
        [SerializeField]
        private bool friendlyTarget = true;
        [SerializeField]
        private bool enemyTarget = true;

        /// <summary>
        /// Passes the inspector flag on to the base class's targeting in place of a fixed value.
        /// </summary>
        protected override bool FriendlyTarget
        {
            get
            {
                return friendlyTarget;
            }
        }

        protected override bool EnemyTarget
        {
            get
            {
                return enemyTarget;
            }
        }
        
        /// <summary>
        /// The listeners are attached here so they exist before any target or death event can reach
        /// this instance.
        /// </summary>
        private void Awake()
        {            
            onNewTarget.AddListener(OnNewTarget);

            OnDie.AddListener(OnDieExplosion);
        }

        private void OnNewTarget(DestroyableObject target)
        {
            // The affector is parented under the target's transform, so it follows the target.
            Instantiate(affector, target.transform).Init(target, Level, Weapon, sender);
            // With affectOnce set, the first target also ends the zone, and later targets never
            // get an affector.
            if (affectOnce) Die(target);
        }

        private void OnDieExplosion(DestroyableObject victim, DestroyableObject killer)
        {
            // This is the integer overload of Random.Range, so the yaw runs from -180 to 179
            // degrees. An unset prefab means no effect is spawned.
            if (explosionPrefab) Instantiate(explosionPrefab, transform.position,Quaternion.Euler(0, Random.Range(-180, 180), 0));
        }
    }
}
