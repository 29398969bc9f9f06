using UnityEngine;

namespace Game
{
    /// <summary>
    /// Sits on a child collider and points back to the object that owns it: the nearest
    /// DestroyableObject above it.
    /// </summary>
    public class DestroyableObjectCollider : MonoBehaviour
    {
        private DestroyableObject owner;

        public DestroyableObject Object
        {
            get
            {
                if (owner == null)
                    owner = GetComponentInParent<DestroyableObject>();
                return owner;
            }
        }
    }
}
