/*
 * Rotates its transform every frame by speed, in degrees per second on each axis.
 */
using UnityEngine;

namespace Default.Utils
{
   public class AutoRotation : MonoBehaviour
   {
      [SerializeField] private Vector3 speed;

      private void Update()
      {
         transform.Rotate(speed * Time.deltaTime);
      }
   }
}
