/*
 * Runs each enabled modifier in list order on the spline parameters, then draws the spline between
 * the number-line positions of From and To. It labels the spline with the rounded difference To −
 * From and applies thickness and color. Modifiers run first, so any values they rewrite are the
 * ones applied.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Apply parameters to the given spline. 
    /// Use modifiers to edit the parameters' datas
    /// </summary>
    public class SplineManagerParametersApplier : NumberLineSplineParametersApplier
    {
        [Inject]
        private INumberLine numberLine;

        public List<SplineParametersModifier> splineParametersModifiers = new List<SplineParametersModifier>();

        public bool displayValueSign = false;

        public override void ApplyParameters(INumberLineSplineParameters _parameters, NumberLineSpline _spline)
        {
            for(int i =0; i < splineParametersModifiers.Count; i++)
            {
                if(splineParametersModifiers[i].ModifierEnabled)
                {
                    splineParametersModifiers[i].ModifyData(ref _parameters);
                }
            }

            _spline.SetPositions(numberLine.GetPointPosition(_parameters.From), numberLine.GetPointPosition(_parameters.To));

            // Decimals = |min(0, smaller ten power)|. Example: powers −2 and 1 round to 2
            // decimals, while two non-negative powers round to a whole number.
            int p = Mathf.Min(0, Mathf.Min(_parameters.From.TenPower, _parameters.To.TenPower)); 
            double value = System.Math.Round(_parameters.To.FullValue - _parameters.From.FullValue, Mathf.Abs(p));
            _spline.DisplayInformation(GetSplineLineDisplayValue(value)); 

            _spline.SetTicknes(_parameters.SplineTickness);
            _spline.SetColor(_parameters.SplineColor);
        }

        private string GetSplineLineDisplayValue(double _value)
        {
            string value = "";
            // With the sign shown, zero and positive values get "+", so 0 reads "+0"; otherwise
            // the absolute value is shown without a sign.
            if (displayValueSign)
            {
                if (System.Math.Sign(_value) >= 0)
                {
                    value = "+" + _value.ToString();
                }
                else
                {
                    value = _value.ToString();
                }
            }
            else
            {
                value = System.Math.Abs(_value).ToString();
            }

            return value;
        }
    }
}
