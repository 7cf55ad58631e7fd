/*
 * Finds curved runs in a point sequence and describes each one as an arc with a center, a radius
 * and an angular range. FindCurves walks the points and calls FindOneCurve_LL, which grows a run
 * while the turning stays one-sided and splits it at self-crossings found in _LPOri. Each piece is
 * built with ComputeCenterAndRadius and then ComputeAlphaMinMax, in that order, because the angles
 * are measured around the computed center. GetLoopCoefForModel then compares a found curve's
 * angular range with that of a model curve built from degrees.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public  class NbrRecoStrokeCurve : NbrRecoStrokeBase
{
    /// <summary>
    /// The curvature sums add up sines of turning angles, so 0.02 is roughly 1.15 degrees of total
    /// bend on one side.
    /// </summary>
    const float c_MaxAllowedCurvatureThreshold = 0.02f;

    public List<NbrRecoPnt> m_LP = new List<NbrRecoPnt>();
    public Vector2 m_Center = Vector2.zero;
    public  int m_ID1;
    public int m_ID2;

    public float m_Radius;
    public float m_Orientation;
    public float m_AlphaMin;  // angle relative to the center
    public float m_AlphaMax;  // angle relative to the center
    public bool m_CompleteTurn;

    public NbrRecoStrokeCurve(List<NbrRecoPnt> _LP)
    {
        m_LP.AddRange(_LP);
    }
    /// <summary>
    /// Angles are given in degrees and stored in radians. m_LP stays empty here, so GetEnd1 and
    /// GetEnd2 need a curve built from points.
    /// </summary>
    public NbrRecoStrokeCurve(float _CenterX, float _CenterY, float _AMin, float _AMax, bool _Negate = false)
    {
        m_Center = new Vector2(_CenterX, _CenterY);
        m_AlphaMin = _AMin * Mathf.PI / 180;
        m_AlphaMax = _AMax * Mathf.PI / 180;
        m_IsNegated = _Negate;
    }

    /// <summary>
    /// Mirrors across the vertical axis: the center's x is negated and each angle a becomes 180 -
    /// a, with min and max swapped so min stays below max. For example, 30..90 degrees becomes
    /// 90..150.
    /// </summary>
    public override NbrRecoStrokeBase CreateInvertHorizontal()
    {
        return new NbrRecoStrokeCurve(-m_Center.x, m_Center.y, 180 - m_AlphaMax * 180 / Mathf.PI, 180 - m_AlphaMin * 180 / Mathf.PI, m_IsNegated);
    }

    public override float GetLength()
    {
        float D = 0;
        for (int i = 1; i < m_LP.Count; i++)
        {
            float DPartial = Vector2.Distance(m_LP[i - 1], m_LP[i]);
            D += DPartial;
        }
        return D;
    }
    public override Vector2 GetCenter()
    {
        return m_Center;
    }
    public override Vector2 GetEnd1()
    {
        return m_LP[0];
    }
    public override Vector2 GetEnd2()
    {
        return m_LP[m_LP.Count-1];
    }
    /// <summary>
    /// The center is the length-weighted mean of the segment midpoints, and the radius is the root
    /// mean square distance of the points from that center. SumLength divides, so the points need
    /// at least two distinct positions.
    /// </summary>
    public void ComputeCenterAndRadius()
    {
        m_Center = Vector3.zero;
        float SumLength = 0;
        for (int i=1; i< m_LP.Count; i++)
        {
            float Length = ((Vector2)m_LP[i] - (Vector2)m_LP[i - 1]).magnitude;
            SumLength += Length;
            m_Center += ((Vector2)m_LP[i  ] + (Vector2)m_LP[i-1])*0.5f * Length;
        }
        m_Center /= SumLength;

        m_Radius = 0;
        for (int i=0; i< m_LP.Count; i++)
            m_Radius+= ((Vector2)m_LP[i] - m_Center).sqrMagnitude;
        m_Radius /= m_LP.Count;
        m_Radius = Mathf.Sqrt(m_Radius);
   }
    public void ComputeAlphaMinMax()
    {
        // With fewer than three points, the earlier angles and flags are left as they were.
        if (m_LP.Count < 3)
            return;
        m_Orientation = GetCurvValue(m_LP[0], m_LP[1], m_LP[2]);

        m_AlphaMin = Mathf.Atan2(((Vector2)m_LP[0]).y - m_Center.y, ((Vector2)m_LP[0]).x - m_Center.x);
        m_AlphaMax = Mathf.Atan2(((Vector2)m_LP[m_LP.Count-1]).y - m_Center.y, ((Vector2)m_LP[m_LP.Count - 1]).x - m_Center.x);

        if (m_Orientation < 0)
        {
            float T = m_AlphaMax;
            m_AlphaMax = m_AlphaMin;
            m_AlphaMin = T;
        }   

        // Each segment from index 3 to Count-3 gets an angle from Atan2(V.x, -V.y). If that angle
        // falls outside the min..max range, also tried shifted by plus and minus 2π, the curve is
        // marked as a complete turn.
        m_CompleteTurn = false;
        for (int i = 3; i < m_LP.Count - 2; i++)
        {
            Vector2 V = ((Vector2)m_LP[i] - (Vector2)m_LP[i - 1] );
            float Angle = Mathf.Atan2(V.x, -V.y);
            if( !(Angle > m_AlphaMin && Angle < m_AlphaMax)
                && !(Angle + 2*Mathf.PI > m_AlphaMin && Angle + 2 * Mathf.PI < m_AlphaMax)
                && !(Angle - 2*Mathf.PI > m_AlphaMin && Angle - 2 * Mathf.PI < m_AlphaMax))
            {
                m_CompleteTurn = true;
            }
        }
    }

    /// <summary>
    /// Circular mean of two angles, taken from their summed unit vectors, so wrap-around is
    /// handled: 170 and -170 degrees give 180, not 0. For nearly opposite angles the sum is close
    /// to zero and the result is unstable; GetLoopCoefForModel avoids this by rejecting spans over
    /// 0.9π.
    /// </summary>
    public static float GetMiddleAngle( float A1, float A2)
    {
        float X = Mathf.Cos(A1) + Mathf.Cos(A2);
        float Y = Mathf.Sin(A1) + Mathf.Sin(A2);
        float ResMid = Mathf.Atan2(Y, X);
        return ResMid;
    }
    /// <summary>
    /// Shortest gap allowing one wrap either way; for example, -3 and 3 radians give 2π - 6 ≈ 0.28,
    /// not 6.
    /// </summary>
    float GetDistBetweenAngles_LL(float _A1, float _A2)
    {
        float D0 = Mathf.Abs(_A1 - _A2);
        float D12 = Mathf.Abs(_A1 + 2 * Mathf.PI - _A2);
        float D21 = Mathf.Abs(_A1 - _A2 -2*Mathf.PI);
        return Mathf.Min(D0, Mathf.Min(D12, D21));
    }
    float GetCompleteLoopCoef_LL()
    {
        if (m_CompleteTurn )
            return 1;
        // Even without a detected turn, a span of more than three quarters of a circle counts as a
        // loop.
        if (m_AlphaMax - m_AlphaMin > 3 * Mathf.PI / 2)
            return 1;

        return 0;
    }
    public float GetLoopCoefForModel(NbrRecoStrokeCurve _ModelCurve)
    {

        // A model spanning almost a full circle only asks whether this curve loops. Otherwise the
        // curve must span at most 0.9π, and its middle angle must fall inside the model range,
        // also tried shifted by ±2π. Example: a model of 90..270 degrees accepts a curve from 150
        // to -150 degrees, whose middle angle is 180.
        if (_ModelCurve.m_AlphaMax - _ModelCurve.m_AlphaMin >= 1.99f * Mathf.PI)
        {
            return GetCompleteLoopCoef_LL();
        }
        else if (GetDistBetweenAngles_LL(m_AlphaMin, m_AlphaMax) > 0.9f * Mathf.PI) 
        { 
            return 0;
        }
        else
        {
            float AM = GetMiddleAngle(m_AlphaMin, m_AlphaMax);
            if (AM > _ModelCurve.m_AlphaMin && AM < _ModelCurve.m_AlphaMax)
                return 1;
            if (AM + 2 * Mathf.PI > _ModelCurve.m_AlphaMin && AM + 2 * Mathf.PI < _ModelCurve.m_AlphaMax)
                return 1;
            if (AM - 2 * Mathf.PI > _ModelCurve.m_AlphaMin && AM - 2 * Mathf.PI < _ModelCurve.m_AlphaMax)
                return 1;
        }
        return 0;
    }

    // =====================================
    // Find the true geometric curves

    public static List<NbrRecoStrokeCurve> FindCurves(List<NbrRecoPnt> _LPnt, List<NbrRecoPnt> _LPOri)
    {
        List<NbrRecoStrokeCurve> LRes = new List<NbrRecoStrokeCurve>();
        // After a curve is found, i is set so that, once the loop increments, the next search
        // starts at that curve's m_ID2.
        for (int i = 0; i < _LPnt.Count - 2; i++)
        {
            List<NbrRecoStrokeCurve> LL = FindOneCurve_LL(_LPnt, i, _LPOri);
            foreach (NbrRecoStrokeCurve F in LL)
            {
                LRes.Add(F);
                i = F.m_ID2 - 1;
            }
        }
        return LRes;
    }

    /// <summary>
    /// Returns the z of the cross product of the two unit segment directions, which is the sine of
    /// the turning angle at _P1. It is positive for a left turn, negative for a right turn, and 0
    /// when the path is straight or a segment has zero length.
    /// </summary>
    public static float GetCurvValue(Vector2 _P0, Vector2 _P1, Vector2 _P2)
    {
        Vector2 P0P1 = _P1 - _P0, P1P2 = _P2 - _P1;
        return Vector3.Cross(P0P1.normalized, P1P2.normalized).z;
    }

    static List<NbrRecoStrokeCurve> FindOneCurve_LL(List<NbrRecoPnt> _LPnt, int _startI, List<NbrRecoPnt> _LPOri)
    {
        int LastIdx = -1;
        if(_startI + 2 >= _LPnt.Count)
        {
            return new List<NbrRecoStrokeCurve>();
        }

        // orientation : negative = right ; - positive left
        // relatve to the scoller screen
        bool AddedLeft = false;
        bool AddedRight = false;
        float SumLeft = 0, SumRight = 0;

        // The first triple can set only one side's flag, and it never sets LastIdx.
        float Curv = GetCurvValue(_LPnt[_startI], _LPnt[_startI + 1], _LPnt[_startI + 2]);
        if (Curv > 0)
            SumLeft += Curv;
        else
            SumRight += -Curv;
        if (SumLeft > c_MaxAllowedCurvatureThreshold)
            AddedLeft = true;
        else if (SumRight > c_MaxAllowedCurvatureThreshold)
            AddedRight = true;

        // Extends while turning stays one-sided; it stops at the first point where both sides have
        // bent past the threshold, and LastIdx is the last index kept.
        for (int i = _startI+1; i < _LPnt.Count - 2; i++)
        {
            Curv = GetCurvValue(_LPnt[i   ], _LPnt[i + 1], _LPnt[i + 2]);
            if (Curv > 0)
                SumLeft += Curv;
            else
                SumRight += -Curv;
            if(SumLeft > c_MaxAllowedCurvatureThreshold)
                AddedLeft = true;
            if (SumRight > c_MaxAllowedCurvatureThreshold)
                AddedRight = true;

            // The scan stops at the first triple that pushes both sides past the threshold,
            // leaving LastIdx at the previous triple's last point.
            if(AddedLeft & AddedRight)
                   break;
            LastIdx = i+2;
        }
        // No curve is returned when the loop never ran (only three points from _startI) or when
        // the bend stayed under the threshold on both sides.
        if (LastIdx == -1 || !( AddedLeft | AddedRight))
        {
            return new List<NbrRecoStrokeCurve>();
        }
        {
            List<NbrRecoStrokeCurve> LCurv = new List<NbrRecoStrokeCurve>();

            DoubleID FirstDoublePnt=null;
            // Self-crossings split the curve into the piece before the crossing and the loop
            // between the two crossing segments; crossings beyond LastIdx end the split.
            while ( (FirstDoublePnt = FindFirstCrossing_LL(_LPOri, _startI)) != null)
            {
                if (FirstDoublePnt.i1 > LastIdx)  
                    break;
                // Example: with _startI 0, LastIdx 20 and a crossing at i0 5, i1 14, the first
                // piece takes _LPnt[0..4] and the loop takes _LPnt[4..14]. The search then resumes
                // from 14; without another crossing, the last piece is _LPnt[14..20].
                if (FirstDoublePnt.i0 > _startI + 2)
                {
                    NbrRecoStrokeCurve Cu = new NbrRecoStrokeCurve(_LPnt.GetRange(_startI, FirstDoublePnt.i0 - _startI));
                    Cu.m_ID1 = _startI; Cu.m_ID2 = FirstDoublePnt.i0;
                    // m_LPnt takes _LPOri[_startI..i0], one point more than m_LP holds.
                    Cu.m_LPnt.AddRange(_LPOri.GetRange(_startI, FirstDoublePnt.i0 - _startI+1));
                    Cu.ComputeCenterAndRadius();
                    Cu.ComputeAlphaMinMax();
                    LCurv.Add(Cu);
                }
                if (FirstDoublePnt.i1 > FirstDoublePnt.i0 + 2)
                {
                    NbrRecoStrokeCurve Cu = new NbrRecoStrokeCurve(_LPnt.GetRange(FirstDoublePnt.i0-1, FirstDoublePnt.i1 - FirstDoublePnt.i0+1));
                    Cu.m_ID1 = FirstDoublePnt.i0-1; Cu.m_ID2 = FirstDoublePnt.i1;
                    Cu.m_LPnt.AddRange(_LPOri.GetRange(FirstDoublePnt.i0-1 , FirstDoublePnt.i1 - FirstDoublePnt.i0+1));
                    Cu.ComputeCenterAndRadius();
                    Cu.ComputeAlphaMinMax();
                    LCurv.Add(Cu);
                }

                _startI = FirstDoublePnt.i1;
            }
            // The tail piece needs at least three points up to LastIdx.
            if (_startI + 2 < _LPnt.Count && _startI + 2 <= LastIdx)
            {
                NbrRecoStrokeCurve Cu = new NbrRecoStrokeCurve(_LPnt.GetRange(_startI, LastIdx - _startI + 1));
                Cu.m_ID1 = _startI; Cu.m_ID2 = LastIdx;
                Cu.m_LPnt.AddRange(_LPOri.GetRange(_startI, LastIdx - _startI + 1));
                Cu.ComputeCenterAndRadius();
                Cu.ComputeAlphaMinMax();
                LCurv.Add(Cu);
            }
            return LCurv;
        }

    }

    public class DoubleID
    {
        public Vector2 PntIntersect;
        public int i0;
        public int i1;
    }

    /// <summary>
    /// Tests segment (i-1, i) against every later segment (j-1, j) with j &gt;= i+2, so adjacent
    /// segments, which share a point, are never tested. Segments whose two ends compare equal are
    /// skipped. Returns the first hit in this order, or null if there is none.
    /// </summary>
    static DoubleID FindFirstCrossing_LL(List<NbrRecoPnt> _LPnt, int _from )
    {
        Vector2 P = Vector2.zero;
        for (int i = _from +1 ; i < _LPnt.Count - 1; i++)
        {
            if (_LPnt[i-1] == _LPnt[i])
                continue;
            for (int j = i + 2; j < _LPnt.Count; j++)
            {
                if (_LPnt[j - 1] == _LPnt[j])
                    continue;
                if (VALROVIA.Core.Math.GeometryUtil.IntersectSegmentSegment( ref P,
                    _LPnt[i-1], _LPnt[i], _LPnt[j - 1], _LPnt[ j ]))
                {
                    return new DoubleID { PntIntersect = P, i0 = i, i1 = j };
                }
            }
        }
        return null;
    }
}
