/*
 * Shows the fraction in two input fields and passes typed text to the controller as integers.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VALROVIA.FractionTool
{

    public class FractionableControllerViewClassic:FractionControllerView
    {
        [SerializeField]
        FractionController controller;
        [SerializeField] private InputField numeratorField;
        [SerializeField] private InputField denominatorField;
        [SerializeField] private GameObject rootIncrement;
        

        public override void RefreshView(IFraction _fractionable)
        {
            int numerator=0;
            int denominator=0;
            // With no bound fraction, both fields show 0.
            if (_fractionable != null)
            {
                numerator = _fractionable.Numerator;
                denominator = _fractionable.Denominator;
            }

            numeratorField.text = numerator.ToString();
            denominatorField.text = denominator.ToString();
        }

        public override void EnableIncrementView(bool _value)
        {
            // rootIncrement groups the increment controls, which are shown only when the
            // controller's target can be written.
            rootIncrement.SetActive(_value);
        }


        public void SetNumeratorString(string _num)
        {
            int num = 0;
            // If parsing fails, num becomes 0, so empty or non-numeric text sets the numerator to
            // 0.
            int.TryParse(_num, out num);
            controller.SetNumerator(num);
        }
        public void SetDenominatorString(string _deno)
        {
            int deno = 0;
            // Same rule as the numerator: text that cannot be parsed sends a denominator of 0.
            int.TryParse(_deno, out deno);
            controller.SetDenominator(deno);

        }
    }
}
