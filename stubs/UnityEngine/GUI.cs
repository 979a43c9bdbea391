// Stands in for Unity's UnityEngine.GUI (immediate-mode debug overlays): nothing is drawn and buttons are never pressed;
// label texts are kept for the host (PlayerLoop.guiLabels).
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) => PlayerLoop.guiLabels.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => PlayerLoop.guiLabels.Add(text);
        public static bool Button(Rect position, string text) => false;
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
