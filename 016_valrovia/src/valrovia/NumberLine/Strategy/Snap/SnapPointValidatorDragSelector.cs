/*
 * Lets the user move the snapped point with a drag point before accepting it. It enables the drag
 * controller, shows the spline for the current result, and then yields the result every step,
 * copying in the drag point's current point whenever it changes. The loop ends when the drag point
 * raises onClickValidate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class SnapPointValidatorDragSelector : SnapPointValidator
    {
        [SerializeField] private StrategyDragPoint dragPoint = null;
        [SerializeField] private StrategyDragPointSplineController splineController = null;
        
        private bool validated;
        /// <summary>
        /// temp refers to the same object as the argument because SnapDragResult is a class, so the
        /// edits below also change the caller's result.
        /// </summary>
        public override IEnumerator<SnapDragResult> ValidatePoint(SnapDragResult _snapDragResult)
        {
            SnapDragResult temp = _snapDragResult;

            this.validated = false;
            dragPoint.EnableController(true);

            splineController.SetPoint(temp, Vector3.zero);

            // Subscribed before the loop; the handler unsubscribes itself, so each run adds
            // exactly one subscription.
            dragPoint.onClickValidate += OnValidateCurrentPoint;
            while(!validated)
            {                
                // The point and its text are refreshed only when the dragged point differs, and
                // the result is yielded each step so the caller can redraw.
                if(!dragPoint.CurrentPoint.Equals(temp.snapedPoint))
                { 
                    temp.snapedPoint = dragPoint.CurrentPoint;
                    temp.pointValue = temp.snapedPoint.DecimalValue.ToString();
                }
                yield return temp;
            }
            yield return temp;
        }

        /// <summary>
        /// Resets the spline controller.
        /// </summary>
        public override void Cancel()
        {
            splineController.Reset();
        }

        /// <summary>
        /// Ends the wait loop on its next step, which then yields the final result.
        /// </summary>
        private void OnValidateCurrentPoint()
        {
            this.validated = true;

            dragPoint.onClickValidate -= OnValidateCurrentPoint;
        }
    }
}
