// Stands in for Unity's UnityEngine.GUIStyleState: a GUI style's colours for one state, held.
namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor { get; set; }
        public Texture2D background { get; set; }
    }
}
