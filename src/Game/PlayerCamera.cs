using UnityEngine;

namespace Game
{
    /// <summary>
    /// Follows the player's unit from above at offset; the view is turned so that it looks from
    /// the target toward the map centre, plus angle degrees of yaw.
    /// </summary>
    public class PlayerCamera : MonoBehaviour
    {
        [SerializeField]
        private Vector3 offset = new Vector3(0, 16, -10);
        [SerializeField]
        private float followSpeed = 5;

        private Transform target;
        private Quaternion yaw;

        public void Show(Transform target, float angle, Vector3 center)
        {
            this.target = target;
            var toCenter = center - target.position;
            toCenter.y = 0;
            yaw = Quaternion.Euler(0, (toCenter.sqrMagnitude > 0.01f ? Quaternion.LookRotation(toCenter).eulerAngles.y : 0) + angle, 0);
            var worldOffset = yaw * offset;
            transform.SetPositionAndRotation(target.position + worldOffset, Quaternion.LookRotation(-worldOffset));
        }

        private void LateUpdate()
        {
            if (target == null) return;
            // Eases toward the target, so a respawn far away glides over the map.
            var goal = target.position + yaw * offset;
            transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(followSpeed * Time.deltaTime));
        }
    }
}
