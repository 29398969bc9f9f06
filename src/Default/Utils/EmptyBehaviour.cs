/*
 * Declares a component type that adds no fields or behaviour of its own.
 */
using UnityEngine;

namespace Default.Utils
{
   public class EmptyBehaviour : MonoBehaviour
   {
   }
}
