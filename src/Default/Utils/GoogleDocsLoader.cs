using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Default.Utils
{
   /// <summary>
   /// Downloads a published sheet and hands its text to the callback, or null when the download
   /// fails, so a config load always finishes.
   /// </summary>
   public static class GoogleDocsLoader
   {
      private static EmptyBehaviour host;

      public static void Load(string url, Action<string> onLoaded)
      {
         if (host == null)
         {
            host = new GameObject("GoogleDocsLoader").AddComponent<EmptyBehaviour>();
            UnityEngine.Object.DontDestroyOnLoad(host.gameObject);
         }

         host.StartCoroutine(LoadRoutine(url, onLoaded));
      }

      private static IEnumerator LoadRoutine(string url, Action<string> onLoaded)
      {
         string text = null;
         using (var request = UnityWebRequest.Get(url))
         {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
               text = request.downloadHandler.text;
            else
               Debug.LogWarning("Sheet load failed: " + request.error);
         }

         onLoaded(text);
      }
   }
}
