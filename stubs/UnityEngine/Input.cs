// Stand-in for the Unity engine, which is not rebuilt: Input (state set by the host) and KeyCode
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Only these keys exist here; their numbers are Unity's, so Mouse0 + button gives Mouse1
        /// for 1 and a value with no name in this enum from 2 up.
        /// </summary>
        Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, Mouse0 = 323, Mouse1 = 324
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        // Unset, the default "Horizontal"/"Vertical" axes follow the arrow keys (unsmoothed).
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v
            : axisName == "Horizontal" ? Keys(KeyCode.RightArrow, KeyCode.LeftArrow) : axisName == "Vertical" ? Keys(KeyCode.UpArrow, KeyCode.DownArrow) : 0f;
        static float Keys(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);

        public static void PressKey(KeyCode key) => down.Add(key);
        public static void SetKeyHeld(KeyCode key, bool held) { if (!held) Input.held.Remove(key); else if (Input.held.Add(key)) down.Add(key); }
        public static void PressMouseButton(int button) => PressKey(KeyCode.Mouse0 + button);
        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void EndFrame() { down.Clear(); axes.Clear(); }
        internal static void Clear() { held.Clear(); EndFrame(); }
    }
}
