// Stands in for Unity's UnityEngine.RenderTexture: a camera's target of a given size (nothing is rendered into it).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
