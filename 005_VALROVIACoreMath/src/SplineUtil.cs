/*
 * Turns 2D control points into a dense polyline with points spaced about a given length apart
 * along each chord. The single-segment CreateSpline bends a straight chord by a cubic offset along
 * its normal, so the curve leaves and arrives at the slopes of two direction vectors. The list
 * overload chains such segments, taking inner directions from CalcTangent on neighbouring points
 * and dropping each segment's last point so joints are not repeated. The overload without
 * directions derives both end directions from the first and last three points, then calls the list
 * overload.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Core.Math
{
    public class SplineUtil
    {
        /// <summary>
        /// Pointing from: _P0 to _P1
        /// </summary>
        public static List<Vector2> CreateSpline(Vector2 _P0, Vector2 _V0, Vector2 _P1, Vector2 _V1, float _LengthBetweenPoints)
        {
            // Samples P0 + t·segment + sn(t)·normal for t from 0 up to but not including 1, then
            // appends P1. Only the angles of V0 and V1 relative to the chord matter, not their
            // lengths.
            List<Vector2> result = new List<Vector2>();

            result.Add(_P0);

            Vector2 segment = _P1 - _P0; //segment vector
            // The normal has the same length as the segment, so sn is measured in chord lengths
            // and its slope dsn/dt is directly the tangent of the angle to the chord.
            Vector2 normal = VectorUtil.Perpendicular(segment); //normal
            float anglePointDir = Mathf.Atan2(segment.y, segment.x); //direction of the segment
            float angleV0 = Mathf.Atan2(_V0.y, _V0.x); //direction of v0
            float angleV1 = Mathf.Atan2(_V1.y, _V1.x); //direction of v1
            // Tangent of each direction's angle from the chord; since tan repeats every 180
            // degrees, a direction and its reverse give the same slope.
            float tanMinV0 = Mathf.Tan(angleV0 - anglePointDir);
            float tanMinV1 = Mathf.Tan(angleV1 - anglePointDir);
            // The cubic sn = R t³ + S t² + T t gives sn(0)=sn(1)=0 (R+S+T = 0), sn'(0)=tanMinV0
            // and sn'(1)=3R+2S+T=tanMinV1. The curve therefore meets both endpoints with the
            // requested slopes.
            float coefR = tanMinV0 + tanMinV1;
            float coefS = -2 * tanMinV0 - tanMinV1;
            float coefT = tanMinV0;

            // Number of samples along the chord; a chord of length 10 with spacing 3 gives 4, so t
            // takes 0, 0.25, 0.5 and 0.75 before P1 is appended.
            float count = Mathf.Ceil(segment.magnitude / _LengthBetweenPoints);
            // for each number in the count
            for (int i = 0; i < count; i++)
            {
                // convert it to a form in the range 0 to 1
                float t = i / (float)count;

                // Calculate distane from the line in normal direction
                float sn = coefR * t * t * t + coefS * t * t + coefT * t;

                //Find next point
                Vector2 pointAtSegment = _P0 + t * segment + sn * normal;
                result.Add(pointAtSegment);
            }

            result.Add(_P1);

            return result;
        }

        /// <summary>
        /// Builds one piecewise curve through all points, with _V0 as the starting direction and
        /// _VN as the ending direction.
        /// </summary>
        public static List<Vector2> CreateSpline(List<Vector2> _LPnt, Vector2 _V0, Vector2 _VN, float _LengthBetweenPoints)
        {
            List<Vector2> globalSpline = new List<Vector2>();

            if (_LPnt.Count > 2)
            {
                //Custom spline
                #region Segment P0 : P1
                List<Vector2> localSpline = CreateSpline(_LPnt[0], _V0, _LPnt[1], _LPnt[2] - _LPnt[0], _LengthBetweenPoints);
                // Drops the segment's end point because the next segment starts with that same
                // point.
                localSpline.RemoveAt(localSpline.Count - 1);
                globalSpline.AddRange(localSpline);
                #endregion

                //Subspline
                #region Segment P1 :PN-1
                for (int i = 1; i < _LPnt.Count - 2; i++)
                {
                    //t1: Tsi|si-1+ Tsi|si+1
                    Vector2 tangent1 = CalcTangent(_LPnt[i - 1], _LPnt[i], _LPnt[i + 1]);
                    // Inner segment Pi..Pi+1 takes each end direction from the chord of that
                    // point's neighbours, so adjacent segments share the slope at their joint.
                    // With four points the loop runs once, for P1..P2.
                    Vector2 tangent2 = CalcTangent(_LPnt[i], _LPnt[i + 1], _LPnt[i + 2]);
                    localSpline = CreateSpline(_LPnt[i], tangent1, _LPnt[i + 1], tangent2, _LengthBetweenPoints);
                    localSpline.RemoveAt(localSpline.Count - 1);
                    globalSpline.AddRange(localSpline);
                }
                #endregion

                #region Segment PN-1 : PN
                // The last segment keeps its end point, so the result finishes exactly at the
                // final point. With three points the loop is skipped and this segment runs P1..P2
                // using direction P2-P0.
                int index = _LPnt.Count - 1;
                Vector2 tn = CalcTangent(_LPnt[index - 2], _LPnt[index - 1], _LPnt[index]);
                localSpline = CreateSpline(_LPnt[index - 1], tn, _LPnt[index], _VN, _LengthBetweenPoints);
                globalSpline.AddRange(localSpline);
                #endregion
            }
            else
            {
                // Empty input yields an empty list, one point yields just that point, and two
                // points yield a single segment using both supplied directions.
                if (_LPnt.Count != 0)
                {
                    if (_LPnt.Count == 1) //Only first
                    {
                        globalSpline.Add(_LPnt[0]);
                    }
                    else if (_LPnt.Count == 2) // first to last
                    {
                        globalSpline = CreateSpline(_LPnt[0], _V0, _LPnt[1], _VN, _LengthBetweenPoints);
                    }
                }
            }

            return globalSpline;
        }

        /// <summary>
        /// The direction at P1 is the chord from P0 to P2; CreateSpline uses only its angle, so its
        /// length does not matter.
        /// </summary>
        public static Vector2 CalcTangent(Vector2 _P0, Vector2 _P1, Vector2 _P2)
        {
            float anghlePrev = Mathf.Atan2(_P0.y - _P1.y, _P0.x - _P1.x); //direction of previous
            float angleNext = Mathf.Atan2(_P2.y - _P1.y, _P2.x - _P1.x); //direction of next

            Vector2 tg = _P2 - _P0;

            return tg;
        }

        /// <summary>
        /// Chooses both end directions itself, then defers to the list overload.
        /// </summary>
        public static List<Vector2> CreateSpline(List<Vector2> _LPnt, float _LengthBetweenPoints)
        {
            List<Vector2> localSpline;

            if (_LPnt.Count > 2)
            {
                //First point --
                Vector2 t0 = _LPnt[2] - _LPnt[0];
                float anghle0 = Mathf.Atan2(t0.y, t0.x);

                Vector2 v = _LPnt[1] - _LPnt[0];
                float angleV = Mathf.Atan2(v.y, v.x);

                // Turns the first segment's direction further from the chord P0→P2 by an eighth of
                // the signed angle between them. Mathf.DeltaAngle works in degrees, hence the
                // conversions. For angleV 30° and angle0 10°, the start direction is 32.5°.
                float rotate = angleV + Mathf.DeltaAngle(anghle0 * Mathf.Rad2Deg, angleV * Mathf.Rad2Deg) * Mathf.Deg2Rad / 8;
                Vector2 v0 = new Vector2(Mathf.Cos(rotate), Mathf.Sin(rotate));

                //Last point --
                int i = _LPnt.Count - 1;
                // Same construction mirrored at the end, with vectors pointing back from the last
                // point; the reversed direction gives the same slope because only the tangent of
                // the angle is used.
                Vector2 tn = _LPnt[i - 2] - _LPnt[i];
                float anghleN = Mathf.Atan2(tn.y, tn.x);

                Vector2 u = _LPnt[i - 1] - _LPnt[i];
                float angleU = Mathf.Atan2(u.y, u.x);

                float rotate2 = angleU + Mathf.DeltaAngle(anghleN * Mathf.Rad2Deg, angleU * Mathf.Rad2Deg) * Mathf.Deg2Rad / 8;
                Vector2 v2 = new Vector2(Mathf.Cos(rotate2), Mathf.Sin(rotate2));

                //Render the spline

                return CreateSpline(_LPnt, v0, v2, _LengthBetweenPoints);
            }
            else
            {
                //Standard spline
                localSpline = new List<Vector2>();
                if (_LPnt.Count != 0)
                {
                    if (_LPnt.Count == 1) //Only first
                    {
                        localSpline.Add(_LPnt[0]);
                    }
                    else if (_LPnt.Count == 2) // first to last
                    {
                        // Both directions equal the chord, so both tangents are 0, every cubic
                        // coefficient vanishes and the points lie evenly on the straight line.
                        localSpline = CreateSpline(_LPnt[0], _LPnt[1] - _LPnt[0], _LPnt[1], _LPnt[1] - _LPnt[0], _LengthBetweenPoints);
                    }
                    return localSpline;
                }
                else
                {
                    return localSpline;
                }
            }
        }
    }
}
