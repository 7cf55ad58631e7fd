/*
 * Colors a spline with negativeColor when To's decimal value is below From's, and with
 * positiveColor otherwise, including when the two values are equal.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
    public class SplineColorSignModifier : SplineParametersModifier
    {
        public Color positiveColor;
        public Color negativeColor;

        public override void ModifyData(ref INumberLineSplineParameters _data)
        {
            if(_data.To.DecimalValue - _data.From.DecimalValue < 0)
            {
                _data.SplineColor = negativeColor;
            }
            else
            {
                _data.SplineColor = positiveColor;
            }
        }
    }
}
