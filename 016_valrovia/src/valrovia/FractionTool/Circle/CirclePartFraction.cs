/*
 * Stores a numerator and denominator for a CirclePart and can set the part's slice angle to match
 * the fraction. GetLinkablePos gives a point inside the sector, used as the anchor for links.
 */
using System;
using UnityEngine;

namespace VALROVIA.FractionTool.Circle
{
    public class CirclePartFraction : MonoBehaviour, IFraction, ILinkable
    {
        [SerializeField] private CirclePart circlePart;

        private int numerator;
        private int denominator;

        public event Action<int, int> onFractionChange;

        public CirclePart CirclePart
        {
            get { return circlePart; }
        }

        public int Numerator
        {
            get { return numerator; }
        }

        public int Denominator
        {
            get { return denominator; }
        }

        public Vector3 GetLinkablePos()
        {
            Vector3 pos = transform.position;
            // Normalises the rotation to 0–360 and steps back by half the slice to reach the
            // sector's middle. The angle is then negated and converted to radians, and the point
            // is placed at 0.35 of the diameter (70% of the radius). For example, rotation 0 and
            // slice -90 give 45°, which becomes -45°.
            float angle = circlePart.RotateAngle % 360;
            if (angle < 0)
                angle += 360;
            angle -= circlePart.SliceAngle * 0.5f;
            angle *= -Mathf.Deg2Rad;
            pos.x += Mathf.Cos(angle) * circlePart.Diameter * 0.35f;
            pos.y += Mathf.Sin(angle) * circlePart.Diameter * 0.35f;
            return pos;
        }

        public void SetFractionAndCircle(int _numerator, int _denominator, bool _refreshCircle, bool _event = true)
        {
            denominator = _denominator;
            // The numerator is clamped to the range 1 to the denominator; for example, 5/4 becomes
            // 4/4 and 0/4 becomes 1/4.
            numerator = Mathf.Clamp(_numerator, 1, _denominator);
            if (_refreshCircle)
            {
                // For example, 3/4 gives 270. 4/4 gives 360 % 360 = 0, which is put back to 360 so
                // that a whole fraction draws a full circle.
                float sliceAngle = 360.0f / denominator * numerator;
                sliceAngle = sliceAngle % 360;
                if (sliceAngle == 0)
                    sliceAngle = 360;

                // A negative slice uses CirclePart's branch that ends at π.
                circlePart.SetSliceAngle(-sliceAngle);
            }


            // Passing _event as false lets callers change the fraction without notifying
            // listeners.
            if (_event && onFractionChange != null)
                onFractionChange.Invoke(numerator, denominator);
        }
    }
}
