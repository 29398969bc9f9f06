// Stand-in for Unity's UnityEngine.Time: simulated time advanced by EngineLoop, not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_DeltaTime, s_UnscaledDeltaTime, s_Time, s_UnscaledTime, s_Realtime, s_LevelLoadTime;
        internal static bool s_InFixedStep;
        static float s_FixedDeltaTime = 0.02f;
        static float s_TimeScale = 1f;

        public static float deltaTime => s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float time => s_Time;
        public static float unscaledTime => s_UnscaledTime;
        public static float realtimeSinceStartup => s_Realtime;
        public static float timeSinceLevelLoad => s_Time - s_LevelLoadTime;
        public static float fixedDeltaTime => s_FixedDeltaTime;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            s_DeltaTime = s_UnscaledDeltaTime = s_Time = s_UnscaledTime = s_Realtime = s_LevelLoadTime = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            frameCount = 0;
        }
    }
}
