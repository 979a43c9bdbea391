// Stands in for Unity's UnityEngine.Font: a font by name (no glyphs are drawn).
namespace UnityEngine
{
    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }
}
