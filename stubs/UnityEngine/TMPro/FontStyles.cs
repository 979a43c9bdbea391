// Stands in for TextMesh Pro's TMPro.FontStyles.
using System;

namespace TMPro
{
    /// <summary>
    /// TMP also has Italic, Underline and others.
    /// </summary>
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
    }
}
