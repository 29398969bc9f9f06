using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Default.Utils
{
   public static class Utils
   {
      /// <summary>
      /// Clones the parent's first child until the parent has count children.
      /// </summary>
      public static void GenerateObjects(this Transform parent, int count)
      {
         if (parent.childCount == 0)
            return;

         var template = parent.GetChild(0).gameObject;
         while (parent.childCount < count)
            Object.Instantiate(template, parent);
      }

      /// <summary>
      /// Returns list[index], first cloning list[0] beside it until the list is long enough.
      /// </summary>
      public static T GetElementOrClone<T>(this List<T> list, int index) where T : Component
      {
         while (list.Count <= index)
            list.Add(Object.Instantiate(list[0], list[0].transform.parent));

         return list[index];
      }

      /// <summary>
      /// Each Euler angle into (-180, 180], e.g. 350 becomes -10.
      /// </summary>
      public static Vector3 NormolizedAngle(Vector3 angle)
      {
         return new Vector3(NormolizedAngle(angle.x), NormolizedAngle(angle.y), NormolizedAngle(angle.z));
      }

      private static float NormolizedAngle(float angle)
      {
         angle %= 360f;
         if (angle > 180f)
            angle -= 360f;
         else if (angle <= -180f)
            angle += 360f;
         return angle;
      }

      public static void SetLayer(GameObject gameObject, int layer)
      {
         gameObject.layer = layer;
         foreach (Transform child in gameObject.transform)
            SetLayer(child.gameObject, layer);
      }

      /// <summary>
      /// Nearest hit first.
      /// </summary>
      public static void SortRaycastResult(RaycastHit[] hits)
      {
         Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
      }
   }
}
