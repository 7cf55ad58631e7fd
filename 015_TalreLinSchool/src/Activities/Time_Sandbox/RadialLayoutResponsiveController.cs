/*
 * Each frame, when the watched rect's width has changed, sets the radial layout's radius to half
 * that width plus offset; width 400 with offset -20 gives 180.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace TalreLin.School.Activities.Time_Sandbox
{
    public class RadialLayoutResponsiveController : MonoBehaviour
    {
        [SerializeField]
        RadialLayout radialLayout;
        [SerializeField]
        RectTransform rectTransform;
        [SerializeField]
        float offset;

        float digitsRectTransformWidth;

        void Update()
        {
            if(System.Math.Abs(digitsRectTransformWidth - rectTransform.rect.width) > Mathf.Epsilon)
            {
                digitsRectTransformWidth = rectTransform.rect.width;
                radialLayout.fDistance = digitsRectTransformWidth / 2 + offset;
            }
        }
    }
}
