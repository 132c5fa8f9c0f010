namespace TouchBasedUI
{
    /// <summary>
    /// Where a Bubble stands beside its target: Auto picks the side that fits, the others name the
    /// side first and then the end of that side the notch points from.
    /// </summary>
    public enum BubblePlacements
    {
        Auto,
        TopLeft,
        TopCenter,
        TopRight,
        RightTop,
        RightCenter,
        RightBottom,
        BottomLeft,
        BottomCenter,
        BottomRight,
        LeftTop,
        LeftCenter,
        LeftBottom
    }
}
