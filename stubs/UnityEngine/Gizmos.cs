// Stands in for Unity's UnityEngine.Gizmos: scene-view drawing (none here).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
