using System.Collections;
using System.Collections.Generic;
using Default.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    /// <summary>
    /// A zone placed by a weapon (mine, heal spot): it takes the sender's team, lives the weapon's
    /// place time and raises onNewTarget once for each friendly or enemy object that enters its trigger,
    /// as the subclass allows.
    /// </summary>
    public abstract class ZoneObject : DestroyableObject
    {
        public UnityEvent<DestroyableObject> onNewTarget = new Event<DestroyableObject>();

        public int Level;

        public Weapon Weapon;

        public DestroyableObject sender;

        private readonly HashSet<DestroyableObject> targets = new HashSet<DestroyableObject>();

        protected virtual bool FriendlyTarget { get { return true; } }

        protected virtual bool EnemyTarget { get { return true; } }

        public void Place(DestroyableObject sender, int team, int level, Weapon weapon)
        {
            this.sender = sender;
            Level = level;
            Weapon = weapon;
            SetTeam(team);
            SetName(weapon.Name);
            Init();
            OnDie.AddListener((victim, killer) => Destroy(gameObject));
            StartCoroutine(LifeRoutine());
        }

        private IEnumerator LifeRoutine()
        {
            yield return new WaitForSeconds(Weapon.PlaceTime);
            Die(null);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!IsAlive)
                return;

            var target = other.GetComponent<DestroyableObject>();
            if (target == null)
            {
                var targetCollider = other.GetComponent<DestroyableObjectCollider>();
                if (targetCollider != null)
                    target = targetCollider.Object;
            }
            if (target == null || target == this || !target.IsActive)
                return;
            if (!(target.Team == Team ? FriendlyTarget : EnemyTarget))
                return;

            if (targets.Add(target))
                onNewTarget.Invoke(target);
        }
    }
}
