using UnityEngine;

namespace VALROVIA.Core.Math
{
    public class VectorUtil
    {
        /// <summary>
        /// Cross of two vectors
        /// </summary>
        public static float Cross(Vector2 p1, Vector2 p2)
        {
            // This is the z component of the 3D cross product. It is positive when p2 lies counter
            // clockwise from p1.
            return p1.x * p2.y - p2.x * p1.y;
        }

        /// <summary>
        /// Calculate middle point of two
        /// </summary>
        /// <returns>The middle.</returns>
        /// <param name="_P1">P1.</param>
        /// <param name="_P2">P2.</param>
        public static Vector2 Middle(Vector2 _P1, Vector2 _P2)
        {
            return (_P1 + _P2) * 0.5f;
        }

        /// <summary>
        /// Calculate the perpendicular vector. Result is rotated 90 degree counter clock wise
        /// </summary>
        /// <returns>The perpendicular.</returns>
        /// <param name="_V0">V0.</param>
        public static Vector2 Perpendicular(Vector2 _V0)
        {
            // Rotating (x, y) by 90 degrees counter clockwise gives (-y, x), and the length is
            // kept.
            return new Vector2(-_V0.y, _V0.x);
        }

        /// <summary>
        /// Calculate the perpendicular vector. Result is rotated 90 degree counter clock wise
        /// </summary>
        /// <returns>The perpendicular.</returns>
        /// <param name="_P1">Point start.</param>
        /// <param name="_P2">Point End.</param>
        public static Vector2 Perpendicular(Vector2 _P1, Vector2 _P2)
        {
            Vector2 distance = _P2 - _P1;
            return Perpendicular(distance);
        }

        /// <summary>
        /// Rotate a vector with angle
        /// </summary>
        /// <returns>The rotate.</returns>
        /// <param name="_V">Vector to rota.</param>
        /// <param name="_AlphaRad">Alpha rad (in Rad).</param>
        public static Vector2 Rotate(Vector2 _V, float _AlphaRad)
        {
            float _Cos = Mathf.Cos(_AlphaRad);
            float _Sin = Mathf.Sin(_AlphaRad);

            // For a positive _AlphaRad this turns the vector clockwise. For example, (1, 0)
            // rotated by pi/2 gives (0, -1).
            return new Vector2(_Cos * _V.x + _Sin * _V.y, _Cos * _V.y - _Sin * _V.x);
        }

        /// <summary>
        /// Gets the signed angle between two vectors, based on Atan2 of their cross and dot products
        /// </summary>
        /// <returns>The angle.</returns>
        /// <param name="_vec1">_vec1.</param>
        /// <param name="_vec2">_vec2.</param>
        /// <param name="_degreeResult">If set to <c>true</c> _degree result.</param>
        public static float GetAngle(Vector2 _vec1, Vector2 _vec2, bool _degreeResult = true)
        {
            // The first argument is the cross product and the second is the dot product. The
            // result lies in (-pi, pi] and is positive when _vec2 is counter clockwise from _vec1.
            float _res = Mathf.Atan2(_vec1.x * _vec2.y - _vec1.y * _vec2.x, _vec1.x * _vec2.x + _vec1.y * _vec2.y);

            if (_degreeResult)
            {
                // This converts radians to degrees. For example, pi/2 becomes 90.
                _res = _res * 180f / Mathf.PI;
            }

            return _res;
        }
    }
}
