/*
 * Draws a pie-style fraction. Refresh sets a radial fill to numerator over denominator and keeps
 * one separator image per part, reusing the container's children, creating missing ones from the
 * prefab and destroying the extras.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Fraction
{
    public class CircleFractionView : FractionView
    {
        [Header("Circle Fraction")]
        [SerializeField] private Image separatorPrefab;
        [SerializeField] private Image fill;
        [SerializeField] private Transform separatorContainer;

        public RectTransform RectTransform => transform as RectTransform;

        protected override void Refresh()
        {
            base.Refresh();

            // The float cast keeps the division fractional, so 3 over 4 gives 0.75 instead of
            // integer 0.
            fill.fillAmount = Numerator  / (float)Denominator;

            float separatorAngle = 360f / denominator;
            int i = 0;
            float radius = Mathf.Min(RectTransform.rect.width, RectTransform.rect.height) * 0.5f;

            for (; i < denominator; i++)
            {
                Image separator = i < separatorContainer.childCount ? separatorContainer.GetChild(i).GetComponent<Image>() : null;
                separator = separator ? separator : Instantiate(separatorPrefab, separatorContainer);

                separator.transform.localPosition = Vector3.zero;
                // Each spoke is turned by its share of the circle plus 90 degrees; with
                // denominator 4 the angles are 90, 180, 270 and 360.
                separator.transform.localEulerAngles = new Vector3(0, 0, separatorAngle * i + 90);
                separator.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, radius);
            }
            // Destroy is deferred to the end of the frame, so childCount stays fixed while this
            // loop removes the surplus.
            for (; i < separatorContainer.childCount; i++)
            {
                Destroy(separatorContainer.GetChild(i).gameObject);
            }
        }
    }
}
