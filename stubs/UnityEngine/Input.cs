// Stand-in for Unity's UnityEngine.Input: key, axis and pointer state set by the host (a pressed key is down for one frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static bool s_MouseHeld, s_MouseDown;

        public static Vector3 mousePosition { get; private set; }
        public static bool anyKeyDown => s_Down.Count > 0 || s_MouseDown;
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0;

        // Host: the key goes down in the next frame and up in the frame after it.
        public static void PressKey(KeyCode key) => s_Down.Add(key);
        // Host: the axis keeps this value until set again.
        public static void SetAxis(string name, float value) => s_Axes[name] = value;
        // Host: moves the pointer; a press starting now counts as a key down in the next frame.
        public static void SetMouse(Vector3 position, bool isDown)
        {
            mousePosition = position;
            if (isDown && !s_MouseHeld) s_MouseDown = true;
            s_MouseHeld = isDown;
        }

        // Called by the loop after LateUpdate.
        internal static void EndFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Down);
            s_Down.Clear();
            s_MouseDown = false;
        }

        internal static void ResetState()
        {
            s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
            mousePosition = Vector3.zero; s_MouseHeld = s_MouseDown = false;
        }
    }
}
