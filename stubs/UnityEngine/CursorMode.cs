// Stands in for Unity's UnityEngine.CursorMode.
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto = 0,
    }
}
