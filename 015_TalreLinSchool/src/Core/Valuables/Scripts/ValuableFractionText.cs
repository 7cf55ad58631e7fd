/*
 * Fraction display whose text view can show the fraction in words. It runs the base parsing and
 * view creation, then passes toWords to the view, so fractionViewPrefab must produce a
 * TextMeshFractionView.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Fraction;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableFractionText : ValuableFraction
    {
        [SerializeField]
        private bool toWords;

        public override void SetEquation(string equation, float valueMax = 1000)
        {
            base.SetEquation(equation, valueMax);

            (fractionView as TextMeshFractionView).ToWords = toWords;
        }
    }
}
