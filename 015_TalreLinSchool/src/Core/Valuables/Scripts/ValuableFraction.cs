/*
 * Shows a fraction parsed from text such as "3/4" through a FractionView created with the Zenject
 * container. SetEquation parses numerator and denominator, creates and scales the view under
 * m_Root, and stores the quotient as the value.
 */
using System;
using TalreLin.School.Core.Tools.Fraction;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableFraction : Valuable
    {
        [Inject]
        private DiContainer injector;

        [SerializeField]
        private FractionView fractionViewPrefab;
        protected FractionView fractionView;

        [SerializeField]
        private float scaleFactor;

        public override void SetEquation(string equation, float valueMax = 1000f)
        {
            // Parts beyond the second are ignored, so "1/2/3" reads as 1 over 2.
            string[] parts = equation.Split('/');

            // Text without a slash is rejected with an ArgumentException.
            if (parts.Length < 2)
            {
                throw new ArgumentException("The given equation " + equation + " is not a valid fraction expression");
            }

            int numerator = 0;
            int denominator = 0;

            if (!int.TryParse(parts[0], out numerator) || !int.TryParse(parts[1], out denominator))
            {
                throw new ArgumentException("The given equation " + equation + " is not a valid fraction expression");
            }

            // Each call creates a new view under m_Root, placed at its origin and scaled uniformly
            // by scaleFactor.
            fractionView = injector.InstantiatePrefabForComponent<FractionView>(fractionViewPrefab, m_Root);
            fractionView.transform.localPosition = Vector3.zero;
            fractionView.transform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            fractionView.SetFraction(numerator, denominator, true);

            // Float division: "3/4" stores 0.75.
            m_Value = (float)numerator / (float)denominator;
        }
    }
}
