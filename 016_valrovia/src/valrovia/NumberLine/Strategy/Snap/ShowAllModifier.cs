using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class ShowAllModifier : SnapDragResultModifier
    {
        // if the flags is enable then the result is forced
        // else we unable the bool flag
        public bool forceShowPointValue = true;
        public bool forceShowSplineValue = true;

        /// <summary>
        /// Rewrites the point text from the snapped value, undoing any earlier modifier change to
        /// it.
        /// </summary>
        public override void ModifyData(ref SnapDragResult _snapDragResult)
        {
            if(_snapDragResult.snapedPoint != null && forceShowPointValue)
            {
                _snapDragResult.pointValue = _snapDragResult.snapedPoint.DecimalValue.ToString();
            }
        }
    }
}
