/*
 * Draws a bar-style fraction. A fill is set to numerator over denominator, and denominator minus
 * one vertical separators sit at equal steps, reusing the container's children, creating missing
 * ones and destroying the rest.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Fraction
{
    public class SquareFractionView : FractionView
    {
        [Header("Square Fraction")]
        [SerializeField] private Image separatorPrefab;
        [SerializeField] private Image fill;
        [SerializeField] private Transform separatorContainer;

        public RectTransform RectTransform => transform as RectTransform;

        protected override void Refresh()
        {
            base.Refresh();

            fill.fillAmount = Numerator / (float)Denominator;

            // One unit is kept free at each edge. With width 102 and denominator 4, partWidth is
            // 25 and the separators sit at x -25, 0 and 25.
            float partWidth = (RectTransform.rect.width - 2) / denominator;
            int i = 0;

            for (; i  < denominator - 1; i++)
            {
                Image separator = i < separatorContainer.childCount ? separatorContainer.GetChild(i).GetComponent<Image>() : null;
                separator = separator ? separator : Instantiate(separatorPrefab, separatorContainer);

                separator.transform.localPosition = new Vector3(-RectTransform.rect.width * 0.5f + partWidth * (i + 1) + 1, 0, 0);
                separator.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, RectTransform.rect.height);
            }
            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // this loop.
            for (; i < separatorContainer.childCount; i++)
            {
                Destroy(separatorContainer.GetChild(i).gameObject);
            }
        }
    }
}
