/*
 * Does nothing unless displaySplineValueSign is set; then it writes "-" or "+" into the result's
 * symbol, using the sign of SplineValue, which is the snapped value minus the origin value.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class ShowSignModifier : SnapDragResultModifier
    {
        // AddSign, Always + or -
        public bool displaySplineValueSign = false;
        
        public override void ModifyData(ref SnapDragResult _snapDragResult)
        {
            decimal value = _snapDragResult.SplineValue;
            // A zero difference gets "+", because only a negative sign selects "-".
            if(displaySplineValueSign)
                _snapDragResult.symbol = (Math.Sign(value) < 0) ? "-" : "+"; 
        }
    }
}
