// Stands in for Unity's UnityEngine.Texture: an image's size (nothing is uploaded or drawn).
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
}
