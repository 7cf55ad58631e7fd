/*
 * Colors the spline by the direction of the jump: positiveColor when the snapped value is at or
 * above the origin, negativeColor when it is below. Results missing either point are left
 * unchanged.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class SplineSignColorModifier : SnapDragResultModifier
    {
        public Color positiveColor;
        public Color negativeColor;
        
        public override void ModifyData(ref SnapDragResult _snapDragResult)
        {
            if(_snapDragResult.originPoint != null && _snapDragResult.snapedPoint != null)
            {
                // A zero difference gives sign 0 and uses positiveColor.
                int sign = Math.Sign(_snapDragResult.snapedPoint.DecimalValue - _snapDragResult.originPoint.DecimalValue);
                if(sign >= 0)
                    _snapDragResult.splineColor = this.positiveColor;
                else
                    _snapDragResult.splineColor = this.negativeColor;
            }
        }
    }
}
