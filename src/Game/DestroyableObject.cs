using UnityEngine;
using Default.Utils;

namespace Game
{
    /// <summary>
    /// Anything with health and a team: units and placed zones. Init (re)spawns it, Hit and Heal change
    /// health, Die ends it.
    /// </summary>
    public class DestroyableObject : MonoBehaviour
    {
        public Event<DestroyableObject> OnInit = new Event<DestroyableObject>();
        public Event<DestroyableObject, DestroyableObject, float> OnHit = new Event<DestroyableObject, DestroyableObject, float>();
        public Event<DestroyableObject, DestroyableObject, float> OnHeal = new Event<DestroyableObject, DestroyableObject, float>();
        public Event<DestroyableObject, DestroyableObject> OnDie = new Event<DestroyableObject, DestroyableObject>();

        [SerializeField]
        protected float maxHealth = 100;

        protected bool initialized;

        protected bool isActive;

        private bool isAlive;

        private float health;

        public int Team { get; private set; }

        public string Name { get; private set; }

        public float Health { get { return health; } }

        public float HealthAmount { get { return maxHealth > 0 ? health / maxHealth : 0; } }

        public bool IsAlive { get { return isAlive; } }

        public bool IsActive { get { return isActive; } set { isActive = value; } }

        public Vector3 Center { get { return transform.position; } }

        public ValuePair<Sprite, string> AdditionInfo { get; set; }

        public virtual void Init()
        {
            health = maxHealth;
            isAlive = true;
            isActive = true;
            initialized = true;
            OnInit.Invoke(this);
        }

        public void SetTeam(int team)
        {
            Team = team;
        }

        public void SetName(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Damage from a teammate (or itself) is ignored. OnHit is raised before the death check, so a
        /// listener can heal the damage back and keep the object alive.
        /// </summary>
        public virtual void Hit(float damage, DestroyableObject from)
        {
            if (!isActive || !isAlive || (from != null && from.Team == Team))
                return;

            health -= damage;
            OnHit.Invoke(this, from, damage);

            if (health <= 0)
            {
                health = 0;
                Die(from);
            }
        }

        /// <summary>
        /// Without overHealth the result is capped at the maximum health.
        /// </summary>
        public void Heal(float health, DestroyableObject from, bool overHealth)
        {
            if (!isAlive)
                return;

            float before = this.health;
            this.health += health;
            if (!overHealth)
                this.health = Mathf.Min(this.health, Mathf.Max(maxHealth, before));

            OnHeal.Invoke(this, from, this.health - before);
        }

        public void Die(DestroyableObject killer)
        {
            if (!isAlive)
                return;

            isAlive = false;
            isActive = false;
            OnDie.Invoke(this, killer);
        }
    }
}
