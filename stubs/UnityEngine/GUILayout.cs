// Stands in for Unity's UnityEngine.GUILayout (immediate-mode debug panels): nothing is drawn, so nothing is pressed or typed;
// fields and toggles give back what they were given; label texts are kept for the host (PlayerLoop.guiLabels).
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text, params GUILayoutOption[] options) => PlayerLoop.guiLabels.Add(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => PlayerLoop.guiLabels.Add(text);
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => text;
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => value;
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) => value;
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(maxWidth);
    }
}
