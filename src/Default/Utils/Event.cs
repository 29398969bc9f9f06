/*
 * Serializable UnityEvent subclasses for one, two and three arguments, so that typed events can be
 * serialized fields.
 */
using System;
using UnityEngine.Events;

namespace Default.Utils
{
   [Serializable]
   public class Event<T> : UnityEvent<T>
   {
   }

   [Serializable]
   public class Event<T, K> : UnityEvent<T, K>
   {
   }

   [Serializable]
   public class Event<T, K, M> : UnityEvent<T, K, M>
   {
   }
}
