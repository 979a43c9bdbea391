// Stands in for Unity's UnityEngine.Renderer: what an object is drawn with, held (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }
}
