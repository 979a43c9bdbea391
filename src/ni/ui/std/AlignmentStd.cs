namespace ni.ui.std
{
    /// <summary>Where an element sits in its parent's rectangle: its anchors and pivot.</summary>
    public enum AlignmentStd
    {
        /// <summary>At the parent's top left corner, placed by its own top left corner.</summary>
        TopLeft,
        /// <summary>Over the whole parent, its size added to the parent's.</summary>
        StretchStretch
    }
}
