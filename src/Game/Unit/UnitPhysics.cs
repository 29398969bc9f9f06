/*
 * Owns the unit's Rigidbody and turns movement requests into velocity. Move calls during a step
 * are summed, and FixedUpdate sets the body's velocity to that sum times the MoveSpeed stat and
 * then clears it, so a step with no Move call stops the unit. The body is kept on a horizontal
 * plane with physics rotation frozen, and it turns only through Look. Enabling or disabling the
 * component switches the body between kinematic and dynamic and toggles all child colliders, which
 * is how UnitController's death listener stops the unit.
 */
using UnityEngine;

namespace Game.Unit
{
    public class UnitPhysics : MonoBehaviour
    {
        private const float defaultBodyMass = 50;

        private const float forwardOffsetAngle = -10;

        public Rigidbody Body { get; private set; }

        /// <summary>
        /// Rotates transform.forward by +10 degrees about Y, which undoes the -10 degree offset
        /// that Look applies, so once Look settles, Forward matches the direction it was given.
        /// </summary>
        public Vector3 Forward { 
            get 
            {
                // Offset for better camera view
                Quaternion forwardOffset = Quaternion.Euler(0, -forwardOffsetAngle, 0);
                return forwardOffset * transform.forward; 
            } 
        }
        
        private UnitObject unit;

        private Vector3 accumulatedVelocity;


        public void Init(UnitObject unit)
        {
            this.unit = unit;

            Body = GetComponent<Rigidbody>();

            // A Rigidbody already on the object is reused and reconfigured.
            if (Body == null)
                Body = gameObject.AddComponent<Rigidbody>();

            Body.mass = defaultBodyMass;
            Body.drag = 0.1f;
            Body.angularDrag = 0.2f;
            Body.useGravity = true;

            Body.interpolation = RigidbodyInterpolation.Interpolate;
            Body.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
            // The Y position and all rotation axes are frozen, so collisions cannot lift, tip or
            // spin the unit.
            Body.constraints =
                RigidbodyConstraints.FreezePositionY |
                RigidbodyConstraints.FreezeRotationX |
                RigidbodyConstraints.FreezeRotationY |
                RigidbodyConstraints.FreezeRotationZ;

            Enable(true);
        }

        public void Move(Vector3 velocity)
        {
            // Requests made while the unit is inactive or dead are dropped, so nothing builds up
            // for the next step.
            if (!unit.UnitController.IsActive || !unit.UnitController.IsAlive)
                return;

            accumulatedVelocity += velocity;
        }

        public void Look(Vector3 direction)
        {
            // Offset for better camera view
            float offsetAngle = forwardOffsetAngle;
            Quaternion forwardOffset = Quaternion.Euler(0, offsetAngle, 0);

            Quaternion toLook = forwardOffset * Quaternion.LookRotation(direction);
            
            // Each call covers a factor of deltaTime × 10 of the remaining turn; at a 0.02 step
            // that is 20% of the remaining angle.
            Body.MoveRotation(Quaternion.Lerp(Body.rotation, toLook, Time.deltaTime * 10));
        }

        private void FixedUpdate()
        {
            // For example, Move((1,0,0)) and Move((0,0,1)) in the same step with MoveSpeed 4 give
            // a velocity of (4,0,4).
            Body.velocity = accumulatedVelocity * unit.UnitParams[UnitParams.ParamType.MoveSpeed];
            accumulatedVelocity = Vector3.zero;
        }

        private void OnEnable()
        {
            Enable(true);
        }

        private void OnDisable()
        {
            Enable(false);
        }

        private void Enable(bool value)
        {
            // AddComponent runs OnEnable before Init has assigned Body, so Body can still be null
            // here.
            if (Body)
                Body.isKinematic = !value;

            foreach (var collider in GetComponentsInChildren<Collider>())
                collider.enabled = value;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = unit == GameInfo.PlayerUnit ? Color.white : Color.blue;
            Gizmos.DrawLine(Vector3.up + unit.UnitController.Center, Vector3.up + unit.UnitController.Center + Body.velocity);
        }
    }
}
