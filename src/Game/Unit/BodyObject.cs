using UnityEngine;

namespace Game.Unit
{
    /// <summary>
    /// The body prefab of a unit: its colliders, model and the place the weapons are mounted on.
    /// </summary>
    public class BodyObject : MonoBehaviour
    {
        [SerializeField] private Transform weaponPlace;

        public Transform WeaponPlace { get { return weaponPlace; } }
    }
}
