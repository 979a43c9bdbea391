// Stands in for Unity's UnityEngine.GUILayout (immediate-mode debug panels): nothing is drawn; the controls of a behaviour's
// OnGUI are laid out in rows of one height from the top of their area (the screen, or the one begun by BeginArea), each as wide
// as the area (or its MaxWidth); a button answers a press as GUI.Button does; fields and toggles give back what they were given;
// label texts are kept for the host (PlayerLoop.guiLabels).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        private const float RowHeight = 20f;

        private static readonly Stack<(Rect area, float nextY)> myOuterAreas = new Stack<(Rect, float)>();
        private static Rect myArea;
        private static float myNextY;

        /// <summary>A behaviour's OnGUI begins: its controls start at the top of the screen.</summary>
        internal static void begin()
        {
            myOuterAreas.Clear();
            myArea = new Rect(0f, 0f, Screen.width, Screen.height);
            myNextY = 0f;
        }

        public static void BeginArea(Rect screenRect)
        {
            myOuterAreas.Push((myArea, myNextY));
            myArea = screenRect;
            myNextY = screenRect.y;
        }

        public static void EndArea() => (myArea, myNextY) = myOuterAreas.Pop();

        /// <summary>The next row of the area, taken.</summary>
        private static Rect nextRow(GUILayoutOption[] options)
        {
            float width = myArea.width;
            foreach (GUILayoutOption option in options)
                width = Mathf.Min(width, option.value);
            var row = new Rect(myArea.x, myNextY, width, RowHeight);
            myNextY += RowHeight;
            return row;
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Label(nextRow(options), text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(nextRow(options), text, style);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(nextRow(options), text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(nextRow(options), text);

        public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
        {
            nextRow(options);
            return text;
        }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            nextRow(options);
            return value;
        }

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            nextRow(options);
            return value;
        }

        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(maxWidth);
    }
}
