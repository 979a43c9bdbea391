// Stands in for Unity's UnityEngine.SpriteRenderer: the sprite and tint an object shows, held (nothing is drawn).
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
