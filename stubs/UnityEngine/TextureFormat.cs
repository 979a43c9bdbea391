// Stands in for Unity's UnityEngine.TextureFormat (pixels are kept as colours whatever the format).
namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4,
    }
}
