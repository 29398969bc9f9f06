using System;

namespace Default.Utils
{
   /// <summary>
   /// The game's "now": the clock read once at Init, moved on by the real time the game has run
   /// since, so changing the device clock during a session does not move case timers.
   /// </summary>
   public static class SynchronizedTime
   {
      private static bool initialized = false;
      private static DateTime startTime;
      private static float startRealtime;

      public static void Init()
      {
         if (initialized)
            return;

         startTime = DateTime.Now;
         startRealtime = UnityEngine.Time.realtimeSinceStartup;
         initialized = true;
      }

      public static DateTime Time
      {
         get
         {
            Init();
            return startTime.AddSeconds(UnityEngine.Time.realtimeSinceStartup - startRealtime);
         }
      }
   }
}
