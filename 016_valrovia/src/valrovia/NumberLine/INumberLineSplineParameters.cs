/*
 * Settings for drawing a spline between two NumberLinePoints: thickness, line and background
 * colors, a background sprite, and TextMeshPro text alignment.
 */
using TMPro;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    public interface INumberLineSplineParameters
    {
        NumberLinePoint From { get; set; }
        NumberLinePoint To { get; set; }
        float SplineTickness { get; set; }
        Color SplineColor { get; set; }
        Color BackgroundColor { get; set; }
        Sprite BackgroundSprite { get; set; }
        TextAlignmentOptions TextAlignment { get; set; }
    }
}
