// Stands in for Unity's UnityEngine.Input: the state the host sets (Press/Release/SetMousePosition) and the game reads; the "down" and "up" of a frame clear at its end.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> myHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> myDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> myUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => myHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => myDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => myUp.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>The host has no wheel nor stick: every axis stands still.</summary>
        public static float GetAxis(string axisName) => 0f;

        // the host's side

        /// <summary>A key (or a mouse button: KeyCode.Mouse0...) goes down.</summary>
        public static void Press(KeyCode key)
        {
            if (myHeld.Add(key))
                myDown.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (myHeld.Remove(key))
                myUp.Add(key);
        }

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        internal static void endFrame()
        {
            myDown.Clear();
            myUp.Clear();
        }
    }
}
