// Stands in for Unity's UnityEngine.GUI (immediate-mode debug overlays): nothing is drawn; label texts and buttons are kept
// for the host (PlayerLoop.guiLabels, guiButtons); a button is pressed by the left mouse button released over it.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) => PlayerLoop.guiLabels.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => PlayerLoop.guiLabels.Add(text);
        /// <summary>True in the frame the left mouse button goes up over the button (GUI space: from the top left, y down).</summary>
        public static bool Button(Rect position, string text)
        {
            PlayerLoop.guiButtons.Add((position, text));
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }

        public static void DrawTexture(Rect position, Texture image) { }
    }
}
