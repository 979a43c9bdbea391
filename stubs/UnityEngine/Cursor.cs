// Stands in for Unity's UnityEngine.Cursor: the mouse pointer's look and visibility, held (no pointer is drawn).
namespace UnityEngine
{
    public static class Cursor
    {
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }
}
