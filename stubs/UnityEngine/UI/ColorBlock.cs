// Stands in for Unity's UnityEngine.UI.ColorBlock: a button's colours by state, and the multiplier they are shown with.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public float colorMultiplier { get; set; }

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f),
            colorMultiplier = 1f,
        };
    }
}
