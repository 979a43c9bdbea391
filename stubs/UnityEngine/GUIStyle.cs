// Stands in for Unity's UnityEngine.GUIStyle: how a GUI element would look, held.
namespace UnityEngine
{
    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        /// <summary>Measured as a fixed-width font: half the font size per character (13 if unset), one line high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            return new Vector2((content.text ?? "").Length * size * 0.5f, size);
        }
    }
}
