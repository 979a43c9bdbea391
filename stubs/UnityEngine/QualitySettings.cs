// Stands in for Unity's UnityEngine.QualitySettings: settings held, nothing rendered.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
        }
    }
}
