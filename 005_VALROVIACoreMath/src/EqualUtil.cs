using UnityEngine;

namespace VALROVIA.Core.Math
{
    /// <summary>
    /// Comparisons of points, lengths and directions within a tolerance.
    /// </summary>
    public class EqualUtil
    {
        /// <summary>
        /// True when the two points are no farther apart than <paramref name="_Tolerance"/>.
        /// </summary>
        public static bool AreSamePoint(Vector2 _P1, Vector2 _P2, float _Tolerance)
        {
            return Vector2.Distance(_P1, _P2) <= _Tolerance;
        }

        /// <summary>
        /// True when the two lengths differ by no more than <paramref name="_Tolerance"/>.
        /// </summary>
        public static bool AreSameLength(float _L1, float _L2, float _Tolerance)
        {
            return Mathf.Abs(_L1 - _L2) <= _Tolerance;
        }

        /// <summary>
        /// True when the lines (_A1,_A2) and (_B1,_B2) are parallel within <paramref name="_Tolerance"/>,
        /// the sine of the angle between their directions.
        /// </summary>
        public static bool AreLinesParallel(Vector3 _A1, Vector3 _A2, Vector3 _B1, Vector3 _B2, float _Tolerance)
        {
            return Vector3.Cross((_A2 - _A1).normalized, (_B2 - _B1).normalized).magnitude <= _Tolerance;
        }
    }
}
