// Stands in for TextMesh Pro's TMPro.TMP_Text: a text's string and look, held (nothing is laid out or drawn).
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(RectTransform))]
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public Material fontSharedMaterial { get; set; } = new Material((Shader)null);
        public RectTransform rectTransform => (RectTransform)transform;
    }
}
