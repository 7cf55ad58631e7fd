/*
 * Holds a numerator and a denominator, shows them in two UI Text labels and raises
 * onFractionChange when they are set. Every mutator goes through SetFraction, so the labels and
 * listeners stay in step with the stored values. The increment methods clamp their results, while
 * the string setters apply whatever integer parses.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.FractionTool;

namespace TalreLin.School.Activities.FractionShape_Quiz
{
    public class FractionKeyboard : MonoBehaviour, IFractionable
    {
        private int numerator = 0;
        public int Numerator { get { return numerator; } }

        private int denominator = 0;
        public int Denominator { get { return denominator; } }

        [SerializeField]
        private Text numeratorText = null;

        [SerializeField]
        private Text denominatorText = null;

        public event System.Action<int, int> onFractionChange;

        /// <summary>
        /// Passing _event as false updates the values and labels without notifying listeners.
        /// </summary>
        public void SetFraction(int _numerator, int _denominator, bool _event = true)
        {
            numerator = _numerator;
            denominator = _denominator;

            numeratorText.text = numerator.ToString();
            denominatorText.text = denominator.ToString();

            if (_event)
            {
                if (onFractionChange != null)
                {
                    onFractionChange(numerator, denominator);
                }
            }
        }

        public void IncrementNumerator(int _increment)
        {
            // The numerator is floored at 0: with numerator 1 and an increment of -3, the result
            // is 0.
            SetFraction(Mathf.Max(0, numerator + _increment), denominator);
        }

        public void IncrementDenominator(int _increment)
        {
            // The denominator is floored at 1, so decrementing from 1 leaves it at 1.
            SetFraction(numerator, Mathf.Max(1, denominator + _increment));
        }

        public void SetNumerator(string _numerator)
        {
            int numerator = 0;
            // Text that does not parse as an integer leaves the fraction unchanged and raises no
            // event.
            if (int.TryParse(_numerator, out numerator))
            {
                SetFraction(numerator, denominator);
            }
        }

        public void SetDenominator(string _denominator)
        {
            int denominator = 0;
            if (int.TryParse(_denominator, out denominator))
            {
                SetFraction(numerator, denominator);
            }
        }
    }
}
