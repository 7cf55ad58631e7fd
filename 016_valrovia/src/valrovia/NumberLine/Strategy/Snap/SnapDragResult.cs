/*
 * Carries one snap outcome: the origin and snapped points, the display text, the spline color and
 * a sign symbol. Derived properties compute the signed distance between the two points and its
 * display text.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    [Serializable]
    public class SnapDragResult
    {
        public NumberLinePoint originPoint;
        public NumberLinePoint snapedPoint;
        public string pointValue;
        public Color splineColor;
        public string symbol;

        /// <summary>
        /// Signed distance from origin to snapped point, or zero when either point is missing; for
        /// example, origin 3 and snapped 1.5 give -1.5.
        /// </summary>
        public decimal SplineValue
        {
            get
            {
                if(originPoint == null || snapedPoint == null)
                    return decimal.Zero;
                else
                    return snapedPoint.DecimalValue - originPoint.DecimalValue;
            }
        }

        /// <summary>
        /// Prefixes the absolute distance with symbol, so "-" and -1.5 give "-1.5"; a null symbol
        /// concatenates as empty, giving "1.5".
        /// </summary>
        public string SplineTextValue
        {
            get
            {
                if(originPoint == null || snapedPoint == null)
                    return "";
                else
                    return symbol + Math.Abs(SplineValue).ToString();
            }
        }
    }
}
