/*
 * Shows a fraction in two TextMeshPro labels with an optional unit label. Refresh writes digits or
 * words, shows the lower-cased unit only when it is non-empty, and shifts the fraction left to
 * make room for it.
 */
using UnityEngine;
using TMPro;
using Humanizer;

namespace TalreLin.School.Core.Tools.Fraction
{
    public class TextMeshFractionView : FractionView
    {

        [SerializeField] private Transform fractionTransform;
        [SerializeField] private TextMeshPro numeratorText;
        [SerializeField] private TextMeshPro denominatorText;

        [SerializeField] private GameObject unitObject;
        [SerializeField] private TextMeshPro unitText;

        [SerializeField] bool toWords = false;
        /// <summary>
        /// Setting ToWords redraws at once, without waiting for another SetFraction.
        /// </summary>
        public bool ToWords { get => toWords; set { toWords = value; Refresh(); } }

        protected override void Refresh()
        {
            if (toWords) // USING WORDS
            {
                numeratorText.text = numerator.ToWords();
                denominatorText.text = denominator.ToWords();
            }
            else // USING TOKENS
            {
                numeratorText.text = numerator.ToString();
                denominatorText.text = denominator.ToString();
            }

            unitObject.SetActive(!string.IsNullOrEmpty(unit));
            // activeSelf already reflects the SetActive call above, so it serves as the has-unit
            // test.
            if (unitObject.activeSelf)
                unitText.text = unit.ToLower();

            fractionTransform.localPosition = new Vector3(unitObject.activeSelf ? -0.2f : 0f,0,0);
        }

    }
}
