using TMPro;

namespace ni.game.based.text
{
    /// <summary>The alignments of a text object, as the text mesh names them.</summary>
    public enum NITextAlignmentOptions
    {
        Center = TextAlignmentOptions.Center,
    }
}
