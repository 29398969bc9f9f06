/*
 * Joins one of ten first parts, one of ten second parts and a number. Random.Range with int bounds
 * excludes the upper bound, so the number is always two digits, 10 to 99.
 */
using UnityEngine;

namespace Default.Utils
{
   /// <summary>
   /// Random player names such as "IronHawk42", at most 11 characters.
   /// </summary>
   public static class NameGenerator
   {
      private static readonly string[] firstParts = {"Iron", "Red", "Swift", "Dark", "Wild", "Bold", "Grim", "Lone", "Steel", "Rapid"};
      private static readonly string[] secondParts = {"Fox", "Wolf", "Hawk", "Bear", "Tank", "Lynx", "Bull", "Ace", "Owl", "Ram"};

      public static string GetName()
      {
         return firstParts[Random.Range(0, firstParts.Length)] + secondParts[Random.Range(0, secondParts.Length)] + Random.Range(10, 100);
      }
   }
}
