// Stands in for Unity's UnityEngine.Cursor: no pointer is drawn here, so the look it is given goes nowhere.
namespace UnityEngine
{
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
