// Stands in for Unity's UnityEngine.DeviceType.
namespace UnityEngine
{
    public enum DeviceType
    {
        Desktop = 3,
    }
}
