/// <summary>
/// Anchor presets for a UI rect: nine fixed points, seven stretch layouts and Custom.
/// </summary>
public enum RectTransformAnchorPosition
{
    TopLeft,
    TopMiddle,
    TopRight,
    MiddleLeft,
    MiddleMiddle,
    MiddleRight,
    BottomLeft,
    BottomMiddle,
    BottomRight,
    StretchTopCorners,
    StretchHorizontalMiddles,
    StretchBottomCorners,
    StretchLeftCorners,
    StretchVerticalMiddles,
    StretchRightCorners,
    StretchFourCorners,
    Custom,
}

/// <summary>
/// Pivot presets cover the nine fixed points and Custom, with no stretch options.
/// </summary>
public enum RectTransformPivotPosition
{
    TopLeft,
    TopMiddle,
    TopRight,
    MiddleLeft,
    MiddleMiddle,
    MiddleRight,
    BottomLeft,
    BottomMiddle,
    BottomRight,
    Custom,
}
