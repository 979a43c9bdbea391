// Stands in for TextMesh Pro's TMPro.TextMeshPro: a text in the world (drawn by nothing here).
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
