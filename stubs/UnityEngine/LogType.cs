// Stands in for Unity's UnityEngine.LogType.
namespace UnityEngine
{
    public enum LogType
    {
    }
}
