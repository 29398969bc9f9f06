using UnityEngine;

namespace Game.Unit
{
    /// <summary>
    /// Tilts the body model with the unit's speed: nose up when driving forward, to the side when
    /// sliding sideways.
    /// </summary>
    public class BodyAnimator : MonoBehaviour
    {
        [SerializeField] private Transform model;
        [SerializeField] private float tiltPerSpeed = 0.5f;

        private Rigidbody body;

        private void LateUpdate()
        {
            if (body == null)
                body = GetComponentInParent<Rigidbody>();
            if (body == null)
                return;

            float forward = Vector3.Dot(body.velocity, transform.forward);
            float side = Vector3.Dot(body.velocity, transform.right);
            model.localRotation = Quaternion.Euler(-forward * tiltPerSpeed, 0, side * tiltPerSpeed);
        }
    }
}
