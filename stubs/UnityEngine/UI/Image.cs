// Stands in for Unity's UnityEngine.UI.Image: a UI rectangle of a colour (nothing is drawn).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
    }
}
