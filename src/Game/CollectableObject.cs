/*
 * Base for pickups collected through a trigger. When an entering collider resolves to a unit, the
 * subclass's Collect runs, OnCollect listeners are told, and the object hides itself. Show and
 * Hide toggle both the GameObject and the collected flag, so a hidden pickup ignores triggers
 * until it is shown again.
 */
using UnityEngine;

using Game.Unit;
using Default.Utils;

namespace Game
{
    public abstract class CollectableObject : MonoBehaviour
    {
        public Event<CollectableObject, UnitObject> OnCollect = new Event<CollectableObject, UnitObject>();
        private bool collected;

        public abstract void Collect(UnitObject unit);

        private void OnTriggerEnter(Collider collider)
        {
            // Blocks repeat pickups until Show resets the flag.
            if (collected) return;
            var unit = CheckCollider(collider);
            if (unit == null) return;
            Collect(unit);
            OnCollect.Invoke(this, unit);
            Hide();
        }

        /// <summary>
        /// Accepts a collider on the unit itself, or a DestroyableObjectCollider whose Object
        /// carries a UnitObject. Anything else returns null and is ignored.
        /// </summary>
        protected virtual UnitObject CheckCollider(Collider collider)
        {
            var unit = collider.GetComponent<UnitObject>();
            if (unit != null) return unit;

            var collid = collider.GetComponent<DestroyableObjectCollider>();
            if (collid != null && collid.Object != null)
            {
                return collid.Object.GetComponent<UnitObject>();
            }

            return null;
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            collected = false;
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
            collected = true;
        }
    }
}
