// Stands in for Unity's UnityEngine.Input: the state the host sets (Press/Release/SetMousePosition) and the game reads; the "down" and "up" of a frame clear at its end.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> ourHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> ourDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> ourUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => ourHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => ourDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => ourUp.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>The host has no wheel nor stick: every axis stands still.</summary>
        public static float GetAxis(string axisName) => 0f;

        // the host's side

        /// <summary>A key (or a mouse button: KeyCode.Mouse0...) goes down.</summary>
        public static void Press(KeyCode key)
        {
            if (ourHeld.Add(key))
                ourDown.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (ourHeld.Remove(key))
                ourUp.Add(key);
        }

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        internal static void endFrame()
        {
            ourDown.Clear();
            ourUp.Clear();
        }
    }
}
