using UnityEngine;
using System.Collections.Generic;

namespace VALROVIA.Core.Math
{

	public class GeometryUtil
	{
        ////////////////////////////////////////////////////////////
        // AREA UTILS
	   /// <summary>
       /// Computes the surface of the given triangle from the position of 3 points
       /// </summary>
       /// <param name="_P1">the position of the first point</param>
       /// <param name="_P2">the position of the second point</param>
       /// <param name="_P3">the position of the third point</param>
       public static float GetTriSurface(Vector2 _P1, Vector2 _P2, Vector2 _P3)
        {
            // Height of the triangle is the distance from _P1 to its foot on line _P2-_P3, so area
            // = base * height / 2. If _P2 == _P3 the projection divides by zero and the result is
            // NaN.
            float _hauteur = 0.0f;
            Vector2 _po = PntProjectedOnLine(_P1, _P2, _P3);
            _hauteur = Vector2.Distance(_P1, _po);
            return ((Vector2.Distance(_P2, _P3) * _hauteur) / 2.0f);
        }
        ////////////////////////////////////////////////////////////
        // INTERSECTION UTILS

        ///
        /// <summary>
        /// Try to compute an intersect position between two lines.
        /// If so, computes the intersect position into _dst.
        /// If not, returns false.
        /// </summary>
        public static bool IntersectLineLine(ref Vector2 _Dst,
            Vector2 P11,  
			Vector2 P12,  
			Vector2 P21,
		 	Vector2 P22)
        {
            Vector2 v1 = P12 - P11;
            Vector2 v2 = P22 - P21;
            float a = v2.x * v1.y - v2.y * v1.x;
            // Cross product of the two directions; below 0.001 the lines are treated as parallel
            // or collinear and _Dst is left untouched.
            if (Mathf.Abs(a) < 0.001f)
                return false;
            // t12 is the parameter along the second line, so the point is P21 + t12 * v2. Example:
            // P11=(0,0), P12=(1,1), P21=(0,1), P22=(1,0) gives a=-2, t12=0.5 and the point
            // (0.5,0.5).
            float t12 = ((P11.x - P21.x) * v1.y - (P11.y - P21.y) * v1.x) / a;
            _Dst.x = P21.x + t12 * v2.x;
            _Dst.y = P21.y + t12 * v2.y;

            return true;
        }
        ///
        /// <summary>
        /// Try to compute an intersect position between a segment and a line.
        /// If so, computes the intersect position into _dst.
        /// If not, returns false.
        /// </summary>
        public static bool IntersectSegmentLine(ref Vector2 _Dst,
            Vector2 P11,
			Vector2 P12,
			Vector2 P21,
            Vector2 P22)
        {
            // The sector test is inclusive, so an intersection exactly at P11 or P12 counts as a
            // hit. _Dst is written even when false is returned.
            if (IntersectLineLine(ref _Dst, P11, P12, P21, P22))
                return PntIsInsideSegmentSector(_Dst, P11, P12);
            return false;
        }
        ///
        /// <summary>
        /// Try to compute an intersect position between two segments.
        /// If so, computes the intersect position into _dst.
        /// If not, returns false.
        /// </summary>
        public static bool IntersectSegmentSegment(ref Vector2 _Dst,
            Vector2 P11,
			Vector2 P12,
			Vector2 P21,
			Vector2 P22)
        {
            // Both segments must contain the point; _Dst holds the line-line intersection even
            // when false is returned.
            if (IntersectLineLine(ref _Dst, P11, P12, P21, P22))
                return PntIsInsideSegmentSector(_Dst, P11, P12)
                    && PntIsInsideSegmentSector(_Dst, P21, P22);
            return false;
        }

        ///
        /// <summary>
        /// Try to compute up to two intersect points between a line and a circle.
        /// If so, computes the intersect points into _dst(1/2). Returns 1 or 2 in consequence.
        /// If not, returns 0
        /// </summary>
        public static int IntersectLineCircle(ref Vector2 _Dst1, ref Vector2 _Dst2, 
			Vector2 _P1, Vector2 _P2,
			Vector2 _Center, float _Radius)
        {
            // Foot of the perpendicular from the center; its distance to the center decides 0, 1
            // or 2 hits.
            Vector2 _hauteurLine = PntProjectedOnLine(_Center, _P1, _P2);
            Vector2 _v = (_hauteurLine) - _Center;
            float _vSquare = _v.sqrMagnitude;
            if (_vSquare > _Radius * _Radius)
                return 0;
            // Exact float equality, so a true tangent usually falls into the two-point branch with
            // both points almost equal.
            if (_vSquare == _Radius * _Radius)
            {
                _Dst1 = _hauteurLine;
                return 1;
            }
            Vector2 _line = _P2 - _P1;
            // Unit direction of the line; the two hits lie at +/- sqrt(r^2 - d^2) along it from
            // the foot. Example: r=5, d=3 gives offsets of 4.
            Vector2 _Line2 = _line / _line.magnitude;
            float _dist = Mathf.Sqrt(_Radius * _Radius - _vSquare);
            _Dst1 = _hauteurLine + _Line2 * _dist ;
            _Dst2 = _hauteurLine - _Line2 * _dist;
            return 2;
        }

        ///
        /// <summary>
        /// Try to compute up to two intersect points between two circles.
        /// If so, computes the intersect points into _dst(1/2). Returns 1 or 2 in consequence.
        /// If not, returns 0
        /// </summary>
        public static int IntersectCircleCircle(ref Vector2 _Dst1, ref Vector2 _Dst2, 
			Vector2 _Center1, float _Radius1, 
			Vector2 _Center2, float _Radius2)
        {
            float _dSq = (_Center1 - _Center2).sqrMagnitude;

            // Concentric or nearly concentric circles (distance under about 0.0316) give no
            // points, even when the radii are equal.
            if (_dSq <= 0.001f)
                return 0;

            float _D = Mathf.Sqrt(_dSq);

            // If the circles are too far, no intersection
            if (_D > _Radius1 + _Radius2)
                return 0;
            // If the circles are tangent
            if (_D == _Radius1 + _Radius2)
            {
                _Dst1 = _Center1 + (_Center2 - _Center1) * _Radius1 / _D;
                return 1;
            }
            // If a circle is contained in another
            if ((_D + _Radius1 < _Radius2) || (_D + _Radius2 < _Radius1))
                return 0;
            // Internal tangency when circle 1 lies inside circle 2; the point is on circle 1, on
            // the side facing away from _Center2.
            if (_D + _Radius1 == _Radius2)
            {
                _Dst1 = _Center1 + (_Center2 - _Center1) * (-_Radius1) / _D;
                return 1;
            }
            if (_D + _Radius2 == _Radius1)
            {
                _Dst1 = _Center2 + (_Center1 - _Center2) * (-_Radius2) / _D;
                return 1;
            }
            Vector2 _ev = (_Center2 - _Center1) / _D;
            // Signed distance from _Center1 to the chord midpoint along the center line. Example:
            // r1=r2=5, D=8 gives _d=4 and _dd=3.
            float _d = (_Radius1 * _Radius1 - _Radius2 * _Radius2 + _dSq) / (2.0f * _D);
            Vector2 _h = (_Center1 + _ev * _d);
            // Unit normal to the center line; the two points lie on either side of the chord
            // midpoint _h.
            Vector2 _nev = new Vector2(_ev.y, -_ev.x);
            float _dd = Mathf.Sqrt(_Radius1 * _Radius1 - _d * _d);
            _Dst1 = _h + _nev * _dd;
            _Dst2 = _h - _nev * _dd;
            return 2;
        }

        /// <summary>
        /// Computes the distance from a point to a line
        /// </summary>
        public static float DistPntLine(Vector2 _P, Vector2 _L1, Vector2 _L2)
        {
            Vector2 _Line = _L2 - _L1;
            Vector2 _HP = _P - _L1;
            // 2D cross product over the line length gives the perpendicular distance. _L1 == _L2
            // divides by zero.
            return Mathf.Abs((_Line.x * _HP.y - _Line.y * _HP.x) / _Line.magnitude);

        }
        /// <summary>
        /// Computes the distance from a point to a segment
        /// </summary>
        public static float DistPntSegment(Vector2 _P, Vector2 _L1, Vector2 _L2)
        {
            // A zero-length segment falls back to point distance and avoids the division in
            // DistPntLine.
            if (_L1 == _L2)
                return Vector2.Distance(_P, _L1);
            // Inside the slab between the two end perpendiculars, the closest point is on the
            // segment body. Outside it, the closest point is the nearer endpoint.
            if (PntIsInsideSegmentSector(_P, _L1, _L2))
                return DistPntLine(_P, _L1, _L2);
            float _d1 = Vector2.Distance(_P, _L1);
            float _d2 = Vector2.Distance(_P, _L2);
            return Mathf.Min(_d1, _d2);
        }

        /// <summary>
        /// Computes the projected position of a given point from the given line
        /// </summary>
        public static Vector2 PntProjectedOnLine(Vector2 _Src, Vector2 _P1, Vector2 _P2)
        {
			float _LineLength = Vector2.Distance(_P2, _P1);
            // Dot product scaled by the squared length is the projection parameter. Example:
            // _Src=(1,2) on (0,0)-(4,0) gives t=4/16 and the point (1,0).
            float _T = Vector2.Dot(_Src - _P1, _P2 - _P1);
			return _P1 + (_P2 - _P1) * _T / _LineLength / _LineLength;
        }
        /// <summary>
        /// Computes the projected position of a given point from the given segment
        /// </summary>
        public static Vector2 PntProjectedOnSegment(Vector2 _SourcePos, Vector2 _P1, Vector2 _P2)
        {
            Vector2 _Po = PntProjectedOnLine(_SourcePos, _P1, _P2);
			// A negative dot product means the foot lies before _P1, so the result is clamped to
			// that end.
			float _v1 = Vector2.Dot(_Po - _P1, _P2 - _P1);
            if (_v1 < 0.0f)
                return _P1;
			float _v2 = Vector2.Dot(_Po - _P2, _P1 - _P2);
            if (_v2 < 0.0f)
                return _P2;
            return _Po;
        }

        /// <summary>
        /// Indicates whether the givne point is inside the sector of _P1.._P2
        /// </summary>
        /// 
        ///  -,___________________________-
        /// | /^\ ________________/^\ >__ |
        /// ||_|/ // \__   O   __/ // \\ \||
        /// | S|_|_|_|_|_|_P|_|_|_|_|_|E| |
        /// ||_|\_\_/_ __^^^ ^^^_ _\_/_/_/||
        /// |   \ \/ ____________ \/ /    |
        ///  `-__`-__/____________\__-'__-
        /// 
        public static bool PntIsInsideSegmentSector(Vector2 _P, Vector2 _P1, Vector2 _P2)
        {
            // The point is between the perpendiculars at both ends when it is in front of each
            // end, looking toward the other. Endpoints count as inside.
            float t1 = Vector2.Dot(_P - _P1, (_P2 - _P1));
            float t2 = Vector2.Dot(_P - _P2, (_P1 - _P2));
            return t1 >= 0.0f && t2 >= 0.0f;
        }

        /// <summary>
        /// Indicates whether the given point is inside the given angle
        /// </summary>
        public static bool PntIsInsideAngle(Vector2 _pt,
                                            Vector2 _sommit,
                                            Vector2 _v1,
                                            Vector2 _v2)
        {
            Vector2 pt_source = _pt - _sommit;
            Vector2 va1 = _v1 - _sommit;
            // Sign of the cross product tells which side of each arm the point is on; b1 requires
            // the point to be on the inner side of both arms.
            float t1 = VectorUtil.Cross(pt_source, va1);
            Vector2 va2 = _v2 - _sommit;

            Vector2 src = _pt - _sommit;
            float t2 = VectorUtil.Cross(va2, src);
            bool b1 = Mathf.Sign(t1) == Mathf.Sign(t2);

            // The bisector check rejects the opposite vertical angle, which passes the side tests
            // as well.
            Vector2 _h = (_v1 + _v2) / 2.0f - _sommit;
            Vector2 _d =_pt - _sommit; 
            bool b2 = (Vector2.Dot(_d, _h)) >= 0.0f;
            return b1 && b2;
        }
        /// <summary>
        /// Indicates whether the given point is inside the given triangle
        /// </summary>
        public static bool PntIsInsideTriangle(Vector2 pt, Vector2 v1, Vector2 v2, Vector2 v3)
        {
            // Compute the vector product between the given points and the triangle summits
            float cross = VectorUtil.Cross((pt- v1), (v2 - v1));
            // If null, the summit is ont the triangle side
            if(cross == 0.0f)
                return PntIsInsideSegmentSector(pt, v1, v2);
            // Check if the next summit takes place after the given position
            bool bCheck1 = VectorUtil.Cross((pt - v2), (v3 - v2)) * cross >= 0.0f;
            // Check if the given position is before the origin summit
            bool bCheck2 = VectorUtil.Cross((pt - v3), (v1 - v3)) * cross >= 0.0f;
            
            // Checks
            return bCheck1 && bCheck2;
        }

        /// <summary>
        /// Indicates whether the given point is inside the convex polygon that is defined by the given point list
        /// </summary>
        public static bool PntIsInsideConvexPolygon(Vector2 pt, List<Vector2> _LP)
        {
            // Fan triangulation from _LP[0]; fewer than 3 points always gives false.
            for (int i = 2; i < _LP.Count; ++i)
            {
                if (PntIsInsideTriangle(pt, _LP[0], _LP[i - 1], _LP[i]))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Indicates whether the given position is in the  direction from _P1 to _P2
        /// </summary>
        public static bool PntIsInsideHalfLineSector(Vector2 _P, Vector2 _P1, Vector2 _P2)
        {
			float _t = Vector2.Dot(_P - _P1, _P2 - _P1);
			return _t >= 0.0f;
        }

        /// <summary>
        /// Computes the mediatrice of _P1 _P2
        /// </summary>
        public static void ComputeMediatrice(ref Vector2 _Dst1, ref Vector2 _Dst2, Vector2 _P1, Vector2 _P2)
        {
            Vector2 _mid = VectorUtil.Middle(_P1, _P2);
            // The returned points are half a perpendicular length on each side of the midpoint;
            // the segment's length depends on VectorUtil.Perpendicular.
            Vector2 _perp = VectorUtil.Perpendicular(_P1, _P2);

            _Dst1 = _mid - _perp * 0.5f;
            _Dst2 = _mid + _perp * 0.5f;
        }

        /// <summary>
        /// Computes the inscribed circle in a given triangle
        /// </summary>
        public static void CalculTriCercleInscrit(Vector2 _P1, Vector2 _P2, Vector2 _P3, out Vector2 _center, out float _radius)
        {
            float _s = GetTriSurface(_P1, _P2, _P3);
            float _p = Vector2.Distance(_P1, _P2) + Vector2.Distance(_P2, _P3) + Vector2.Distance(_P1, _P3);

            Vector2 vSommit12 = (_P3 - _P1).normalized;
            Vector2 vSommit13 = (_P2 - _P1).normalized;
            // The sum of the two unit edge vectors points along the angle bisector at _P1. It is
            // scaled long enough to cross the bisector from _P3.
            Vector2 _S1 = _P1 + (vSommit12 + vSommit13) * Mathf.Max(Vector2.Distance(_P1, _P2), Vector2.Distance(_P1, _P3));
            Vector2 vSommit21 = (_P2 - _P3).normalized;
            Vector2 vSommit23 = (_P1 - _P3).normalized;
            Vector2 _S2 = _P3 + (vSommit21 + vSommit23) * Mathf.Max(Vector2.Distance(_P3, _P2), Vector2.Distance(_P1, _P3));

            Vector2 _centre = Vector2.zero;
            // The incenter is where the two bisectors cross. If they do not intersect, _center
            // stays zero.
            GeometryUtil.IntersectSegmentSegment(ref _centre, _P1, _S1, _P3, _S2);
			_center = _centre;
            // Now S holds the triangle area, and p holds perimeter 
            //   so r holds radius 
			_radius = 2.0f * _s / _p;
        }

        /// <summary>
        /// Indicates whether the given points make a radius segment wth the given center and arc
        /// </summary>
        public static bool IsSegmentARadius(Vector2 _Center, float _Radius, Vector2 _P1, Vector2 _P2)
        {
            // One end must sit on the center within 0.001, and the segment length must match the
            // radius.
            if (EqualUtil.AreSamePoint(_Center, _P1, 0.001f) || EqualUtil.AreSamePoint(_Center, _P2, 0.001f))
                return EqualUtil.AreSameLength(_Radius, (_P2 - _P1).magnitude, 0.001f);
            return false;

        }
    }
}
