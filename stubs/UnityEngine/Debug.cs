// Stand-in for Unity's UnityEngine.Debug: one console line per message.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Writes one standard-output line with no stack trace, unlike Unity's console log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine("Log: " + Format(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Format(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + Format(message));

        static string Format(object message) => message is null ? "Null" : message.ToString();
    }
}
