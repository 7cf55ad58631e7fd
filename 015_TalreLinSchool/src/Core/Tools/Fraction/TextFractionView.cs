/*
 * Writes the numerator and denominator into two UI Text fields on each Refresh. They appear as
 * digits or, when toWords is set, as words from Humanizer's ToWords, so 3 becomes "three".
 */
using Humanizer;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Fraction
{
    public class TextFractionView : FractionView
    {
        [Header("Written Fraction")]
        [SerializeField] private Text numeratorText;
        [SerializeField] private Text denominatorText;
        [SerializeField] bool toWords = false;

        protected override void Refresh() {
            base.Refresh();

            if (!toWords) // USING TOKENS
            {
                numeratorText.text = numerator.ToString();
                denominatorText.text = denominator.ToString();
            }
            else // USING WORDS
            {
                numeratorText.text = numerator.ToWords();
                denominatorText.text = denominator.ToWords();
            }
        }
    }
}
