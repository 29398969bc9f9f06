// Stand-in for Unity's UnityEngine.Application: quit request flag and the persistent data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Set by Quit(); the host ends its run when it sees it.</summary>
        public static bool quitRequested;

        /// <summary>PERSISTENT_DATA_PATH from the environment, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-persistent");
                return p;
            }
        }

        /// <summary>Objects get OnDisable/OnDestroy (at the end of the current frame), then PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            quitRequested = true;
            EngineLoop.Quit();
        }
    }
}
