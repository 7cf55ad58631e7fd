/*
 * Snaps a drag to the number line when the context, a distance, is within a threshold. The ruler
 * turns the screen position into a number line point, a SnapDragResult is built from the ruler's
 * origin and that point, and each enabled modifier then adjusts the result. ValidatePoint chains
 * the validators in order, feeding each one the latest result from the one before.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    // Context is a float representing the distance between fingerDistance to stroke
    public class SnapDistanceDragCreator : SnapContextDragCreator<float>
    {
        /// <summary>
        /// Inclusive upper bound: with 0.5, a distance of 0.5 snaps and 0.6 does not.
        /// </summary>
        [SerializeField] private float distanceTreshlod = .0f;

        public override bool AllowSnap(float _context)
        {
            return _context <= distanceTreshlod;
        }

        /// <summary>
        /// The origin comes from the ruler, so Initialize must have set it; otherwise originPoint
        /// in the result is null.
        /// </summary>
        public override SnapDragResult GetSnapDragResult(INumberLine _numberline, Vector3 _screenPosition)
        {
            NumberLinePoint point = snapRuler.GetSnapValue(_numberline, _screenPosition);
            return GetSnapDragResult(snapRuler.OriginPoint, point);
        }

        /// <summary>
        /// When the threshold rejects the context, the ref result is left untouched and false is
        /// returned.
        /// </summary>
        public override bool TrySnap(float _context, INumberLine _numberline, Vector3 _screenPosition, ref SnapDragResult _snapDragResult)
        {
            bool allowSnap = AllowSnap(_context);
            if(allowSnap)
            {
                _snapDragResult = GetSnapDragResult(_numberline, _screenPosition);
            }
            return allowSnap;
        }
        
        private SnapDragResult GetSnapDragResult(NumberLinePoint _originPoint, NumberLinePoint _snapedPoint)
        {
            SnapDragResult snapDragResult = new SnapDragResult();

            snapDragResult.originPoint = _originPoint;
            snapDragResult.snapedPoint = _snapedPoint;
            // Default text from the snapped value; modifiers below may overwrite it.
            snapDragResult.pointValue = _snapedPoint.DecimalValue.ToString();

            snapDragResult.splineColor = this.splineColor;

            // Modify the snapDragResult
            for(int i = 0; i < snapDragResultModifiers.Count; ++i)
            {
                // Modifiers run in list order and disabled ones are skipped, so a later modifier
                // sees what earlier ones wrote.
                if(snapDragResultModifiers[i].ModifierEnabled)
                    snapDragResultModifiers[i].ModifyData(ref snapDragResult);
            }

            return snapDragResult;
        }

        // Validate the Snaped point
        public override IEnumerator<SnapDragResult> ValidatePoint(SnapDragResult _snapDragResult)
        {
            // Each validator starts from the last value the previous validator yielded. Every
            // intermediate value is passed on, and a final copy of the last value is yielded; with
            // no validators, the input is yielded once.
            SnapDragResult temp = _snapDragResult;
            for(int i = 0; i < snapPointValidators.Count; ++i)
            {
                var iterator = snapPointValidators[i].ValidatePoint(temp);
                while(iterator.MoveNext())
                {
                    temp = iterator.Current;
                    yield return iterator.Current;
                }
            }
            yield return temp;
        }
    }
}
