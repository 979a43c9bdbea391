// Stands in for Unity's UnityEngine.GUIUtility: the clipboard, kept in memory.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
