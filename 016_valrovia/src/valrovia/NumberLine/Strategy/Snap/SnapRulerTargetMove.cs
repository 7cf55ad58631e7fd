/*
 * Converts a screen position into a rounded number line point. In Jump mode with an origin set, it
 * then pulls the value onto whole steps measured from the origin, and the point is finally passed
 * through the born parameters.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class SnapRulerTargetMove : SnapRuler
    {
        public override NumberLinePoint GetSnapValue(INumberLine _numberline, Vector3 _screenPosition)
        {
            NumberLinePoint _snapedPoint = null;

            // Get the minumum snapping value
            int minimumSnaptTenPower = bornParameters.BornTenPower(_numberline.LineParametersGetters.GradutationTenPower - 1);
            // Rounds to a power of ten one step finer than the line's graduation, as adjusted by
            // BornTenPower.
            double roundValue = NumberLineUtils.GetRoundedValueFromScreenPosition(_numberline, _screenPosition, minimumSnaptTenPower);

            // Snap procedure
            if(snapMode == StrategyMode.Jump && originPoint != null)
            {
                // Snapping applies only when the step exceeds 0.1f: a power of 0 or above passes,
                // while 10^-1 as a double is not greater than 0.1f.
                double epsilon = Math.Pow(10, minimumSnaptTenPower);
                // Example with epsilon 1, origin 2.5 and rounded 6: delta is 3.5, the remainder is
                // 0.5, so delta becomes 3 and the value becomes 5.5. A negative delta of -3.5
                // leaves remainder -0.5 and becomes -3, rounding toward the origin.
                double delta = roundValue - originPoint.FullValue;
                // Check if value is not too low
                if(epsilon > 0.1f)
                {
                    // Snap to origin value
                    if(delta % epsilon != 0)
                    {
                        delta -= delta % epsilon;
                        roundValue  = originPoint.FullValue + delta;
                    }
                }
            }

            // The point is built from the value and then handed by ref to BornPoint with the
            // ruler's born parameters.
            _snapedPoint = NumberLineUtils.CreateNumberLinePointFromValue(roundValue);
            NumberLineUtils.BornPoint(bornParameters, ref _snapedPoint);

            return _snapedPoint;
        }
    }
}
