// Stand-in for Unity's UnityEngine.Input: key and axis state set by the host (a pressed key is down for one frame); the pointer stays at the origin.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; }
        public static bool anyKeyDown => s_Down.Count > 0;
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0;

        // Host: the key goes down in the next frame and up in the frame after it.
        public static void PressKey(KeyCode key) => s_Down.Add(key);
        // Host: the axis keeps this value until set again.
        public static void SetAxis(string name, float value) => s_Axes[name] = value;

        // Called by the loop after LateUpdate.
        internal static void EndFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Down);
            s_Down.Clear();
        }

        internal static void ResetState()
        {
            s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
        }
    }
}
