// Stands in for Unity's UnityEngine.Rendering.GraphicsDeviceType: here always Null (nothing is drawn).
namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        Null = 4,
    }
}
