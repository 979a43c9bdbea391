// Stands in for Unity's UnityEngine.GUI (immediate-mode debug overlays): calls hold nothing and draw nothing; buttons are never pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) => false;
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
