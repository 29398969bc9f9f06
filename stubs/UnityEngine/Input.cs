// Stand-in for Unity's UnityEngine.Input: key, axis and pointer state set by the host (a pressed key is down for one frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static bool mouseHeld, mouseDown;

        public static Vector3 mousePosition { get; private set; }
        public static bool anyKeyDown => down.Count > 0 || mouseDown;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;

        // Host: the key goes down in the next frame and up in the frame after it.
        public static void PressKey(KeyCode key) => down.Add(key);
        // Host: the axis keeps this value until set again.
        public static void SetAxis(string name, float value) => axes[name] = value;
        // Host: moves the pointer; a press starting now counts as a key down in the next frame.
        public static void SetMouse(Vector3 position, bool isDown)
        {
            mousePosition = position;
            if (isDown && !mouseHeld) mouseDown = true;
            mouseHeld = isDown;
        }

        // Called by the loop after LateUpdate.
        internal static void EndFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            mouseDown = false;
        }

        internal static void ResetState()
        {
            down.Clear(); up.Clear(); axes.Clear();
            mousePosition = Vector3.zero; mouseHeld = mouseDown = false;
        }
    }
}
