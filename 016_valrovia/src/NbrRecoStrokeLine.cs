/*
 * Finds straight runs in a point sequence and classifies each one against a single loop stroke as
 * inside, outside or both. FindLines tries every start index with FindOneLine_LL and drops any
 * line whose index range lies within one already kept. It sets each kept line's loop position with
 * ComputePosOnLoop_LL. For a line that is partly in and partly out, it also adds the two sub-lines
 * on either side of the separation point. Each line keeps its run of points in m_LPnt and the
 * run's indexes in m_ID1 and m_ID2, which the split relies on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NbrRecoStrokeLine : NbrRecoStrokeBase
{
    public Vector2 m_P1;
    public Vector2 m_P2;

    public int m_ID1;
    public int m_ID2;

    /// <summary>
    /// Passing -1 to either constructor selects the default of 35.
    /// </summary>
    public float m_AngleTolerance;

    public enum Position
    {
        Inside = 0, 
        Outside = 1,
        InAndOut = 2,
        None = 3
    }

    public Position m_PosOnLoop;

    /// <summary>
    /// These bounds apply to the share of the line's length that lies outside the loop: above 0.9
    /// the line is Outside, below 0.35875 it is Inside, and in between it is InAndOut.
    /// </summary>
    const float c_MinPercentageOfOutsideLoopForOutsideLineAcceptation = 0.9f;
    const float c_MaxPercentageOfOutsideLoopForInsideLineAcceptation = 0.35875f;
    /// <summary>
    /// Stays -1 unless ComputePosOnLoop_LL ran with exactly one loop.
    /// </summary>
    public float m_OutInRatio = -1;

    public NbrRecoStrokeLine(float _P1X, float _P1Y, float _P2X, float _P2Y, bool _Negate = false, Position _PosOnLoop = Position.None, float _AngleTolerance=-1f)
    {
        m_P1 = new Vector2(_P1X,_P1Y);
        m_P2 = new Vector2(_P2X, _P2Y);
        m_IsNegated = _Negate;
        m_PosOnLoop = _PosOnLoop;
        if (_AngleTolerance == -1)
            m_AngleTolerance = 35f;
        else
            m_AngleTolerance = _AngleTolerance;
    }
    public NbrRecoStrokeLine(Vector2 _P1, Vector2 _P2, bool _Negate = false, Position _PosOnLoop = Position.None, float _AngleTolerance = -1f)
    {
        m_P1 = _P1;
        m_P2 = _P2;
        m_IsNegated = _Negate;
        m_PosOnLoop = _PosOnLoop;
        if (_AngleTolerance == -1)
            m_AngleTolerance = 35f;
        else
            m_AngleTolerance = _AngleTolerance;
    }

        public override NbrRecoStrokeBase CreateInvertHorizontal()
    {
        return new NbrRecoStrokeLine(-m_P1.x, m_P1.y, -m_P2.x, m_P2.y, m_IsNegated, m_PosOnLoop, m_AngleTolerance);
    }
    public override float GetLength()
    {
        return Vector2.Distance(m_P1, m_P2);
    }
    public override Vector2 GetCenter()
    {
        return (m_P1+m_P2)* 0.5f;
    }
    public override Vector2 GetEnd1()
    {
        return m_P1;
    }
    public override Vector2 GetEnd2()
    {
        return m_P2;
    }
    /// <summary>
    /// Direction is ignored, so the result runs from 0 to 90 degrees; for example, (1,0) against
    /// (-1,0) gives min(180, 0) = 0.
    /// </summary>
    public float CompareAngle(NbrRecoStrokeLine _Line)
    {
        float DAngle1 = Mathf.Abs(Vector2.Angle(m_P2 - m_P1  , _Line.m_P2 - _Line.m_P1 ));
        float DAngle2 = Mathf.Abs(Vector2.Angle(m_P2 - m_P1  , _Line.m_P1 - _Line.m_P2 ));
        return Mathf.Min(DAngle1, DAngle2);
    }

    public bool IsVertical()
    {
        return Mathf.Abs(m_P1.x - m_P2.x) < 0.00001f;
    }
    public bool IsHorizontal()
    {
        return Mathf.Abs(m_P1.y - m_P2.y) < 0.00001f;
    }
    
    public static List<NbrRecoStrokeLine> FindLines(List<NbrRecoPnt> _LPnt, float _ThreshLength, List<NbrRecoStrokeLoop> _LLoop)
    {
        List<NbrRecoStrokeLine> LLine = new List<NbrRecoStrokeLine>();

        // For example, a length of 40 becomes 10 here, and FindOneLine_LL then accepts points up
        // to 2 away from the line.
        _ThreshLength *= 0.25f;   // relative threshold

        for (int i = 0; i < _LPnt.Count - 1; i++)
        {

            NbrRecoStrokeLine l = FindOneLine_LL(_LPnt, i, _ThreshLength);
            if (l != null )
            {
                bool NotAlreadyTaken = true;
                if (LLine.Count > 0)
                {
                    for (int j = 0; j < LLine.Count; j++)
                    {
                        NbrRecoStrokeLine l2 = LLine[j];
                        // A new line is dropped when an earlier line spans its whole index range;
                        // a line that only partly overlaps is kept.
                        if (l2.m_ID1 <= l.m_ID1
                            && l2.m_ID2 >= l.m_ID2)
                            NotAlreadyTaken = false;
                    }
                }
                if (NotAlreadyTaken) 
                {
                    {
                        int GIdxSeparationPnt;
                        // The returned flag is true when the loop contact lies nearer m_P1. In
                        // that case the part from m_P1 to the separation point is Inside and the
                        // rest is Outside; false gives the reverse.
                        bool YetTrueIfFalseInAndOut = ComputePosOnLoop_LL(ref l, _LLoop, out GIdxSeparationPnt );

                        // The whole line is kept even when it is split below.
                        LLine.Add(l);
                        if (l.m_PosOnLoop == NbrRecoStrokeLine.Position.InAndOut)
                        {
                            // GIdxSeparationPnt indexes l.m_LPnt, which starts at _LPnt[l.m_ID1],
                            // so adding l.m_ID1 gives the position in _LPnt. Each part is added
                            // only if it is longer than the scaled threshold.
                            if (Vector2.Distance(l.m_P1, l.m_LPnt[GIdxSeparationPnt]) > _ThreshLength)
                            {
                                NbrRecoStrokeLine LAdded = new NbrRecoStrokeLine
                                    (l.m_P1, l.m_LPnt[GIdxSeparationPnt], _Negate: l.m_IsNegated,
                                    _PosOnLoop: (YetTrueIfFalseInAndOut ? NbrRecoStrokeLine.Position.Inside: NbrRecoStrokeLine.Position.Outside));
                                LAdded.m_ID1 = l.m_ID1; LAdded.m_ID2 = l.m_ID1 +  GIdxSeparationPnt;
                                LAdded.m_LPnt.AddRange(_LPnt.GetRange(l.m_ID1, GIdxSeparationPnt));
                                LLine.Add(LAdded);
                            }
                            if (Vector2.Distance(l.m_LPnt[GIdxSeparationPnt+1], l.m_P2) > _ThreshLength) 
                            {
                                NbrRecoStrokeLine LAdded = new NbrRecoStrokeLine
                                    (l.m_LPnt[GIdxSeparationPnt+1], l.m_P2, _Negate: l.m_IsNegated,
                                    _PosOnLoop: (YetTrueIfFalseInAndOut ? NbrRecoStrokeLine.Position.Outside : NbrRecoStrokeLine.Position.Inside));
                                LAdded.m_ID1 = l.m_ID1 + GIdxSeparationPnt+1; LAdded.m_ID2 = l.m_ID2;
                                LAdded.m_LPnt.AddRange(_LPnt.GetRange(l.m_ID1 + GIdxSeparationPnt+1, l.m_ID2 - l.m_ID1- GIdxSeparationPnt));
                                LLine.Add(LAdded);
                            }
                        }
                    }
                }
            }

        }
        return LLine;

    }
    
    /// <summary>
    /// Scanning continues past a rejected end, so the result is the farthest end whose distance
    /// from the start exceeds _ThreshLength and whose intermediate points all lie within 0.2 *
    /// _ThreshLength of the line through both ends. Returns null when no end qualifies.
    /// </summary>
    static NbrRecoStrokeLine FindOneLine_LL(List<NbrRecoPnt> _LPnt, int _startI, float _ThreshLength)
    {
        Vector2 P1 = _LPnt[_startI];
        Vector2 P2;
        float ThreshDistLine = _ThreshLength * 0.2f;
        int ResStopped = -1;
        for (int stop = _startI + 1; stop < _LPnt.Count; stop++)
        {
            P2 = _LPnt[stop];
            if (Vector2.Distance(P1, P2) > _ThreshLength)
            {
                bool Ok = true;
                for (int i = _startI + 1; i < stop; i++)
                {
                    if (VALROVIA.Core.Math.GeometryUtil.DistPntLine(_LPnt[i], P1, P2) > ThreshDistLine)
                    {
                        Ok = false;
                    }
                }
                if (Ok) ResStopped = stop;
            }
        }
        if (ResStopped == -1)
            return null;
        NbrRecoStrokeLine LRes = new NbrRecoStrokeLine(P1, _LPnt[ResStopped]);
        LRes.m_ID1 = _startI;
        LRes.m_ID2 = ResStopped;
        LRes.m_LPnt.AddRange(_LPnt.GetRange(_startI, ResStopped - _startI + 1));

        return LRes;

    }

    /// <summary>
    /// Works only when exactly one loop is given; otherwise it returns true and leaves m_PosOnLoop
    /// and m_OutInRatio unchanged.
    /// </summary>
    static bool ComputePosOnLoop_LL(ref NbrRecoStrokeLine L, List<NbrRecoStrokeLoop> _LLoop,
        out int _IdxSeparationPnt
        )
    {
        float InsidePart = 0, OutsidePart = 0;
        List<NbrRecoPnt> P = L.m_LPnt;
        float PercentageofVsInLoop = 0;
        Vector2 PntContactLoopAvg = new Vector2(0, 0);
        int NbntcontactLoop = 0;

        _IdxSeparationPnt = 0 ; 


        if (_LLoop.Count ==1)
        { 
            for (int i = 1; i < P.Count; i++)
            {
                Vector2 refBegin = P[i - 1];
                Vector2 refEnd = P[i];
                bool bIn1 = true;
                bool bIn2 = true;
                // Membership is decided by matching point positions in the loop's point list, not
                // by a geometric inside test.
                bIn1 = bIn1 && (_LLoop[0].m_LPnt.Find(Pnt => Pnt == refBegin) != null);
                bIn2 = bIn2 && (_LLoop[0].m_LPnt.Find(Pnt => Pnt == refEnd) != null);
                if (bIn1 && bIn2)
                {
                    InsidePart += Vector2.Distance(refBegin, refEnd);
                    PntContactLoopAvg += refBegin;
                    NbntcontactLoop++;
                }
                else if (bIn1 ^ bIn2)
                {
                    // A segment with only one end on the loop counts half in and half out, and its
                    // start becomes the separation index; the last such segment wins.
                    float DC = Vector2.Distance(refBegin, refEnd) * 0.5f;
                    InsidePart += DC;
                    OutsidePart += DC;
                    PntContactLoopAvg += (bIn1 ? refBegin : refEnd);
                    NbntcontactLoop++;
                    _IdxSeparationPnt = i-1;
                }
                else OutsidePart += Vector2.Distance(refBegin, refEnd);
            }
            // Example: 6 units inside and 4 outside give 0.4, which is InAndOut.
            PercentageofVsInLoop = OutsidePart / (InsidePart + OutsidePart);
            if (PercentageofVsInLoop > c_MinPercentageOfOutsideLoopForOutsideLineAcceptation)
                L.m_PosOnLoop = NbrRecoStrokeLine.Position.Outside;
            else if (PercentageofVsInLoop < c_MaxPercentageOfOutsideLoopForInsideLineAcceptation)
                L.m_PosOnLoop = NbrRecoStrokeLine.Position.Inside;
            else
                L.m_PosOnLoop = NbrRecoStrokeLine.Position.InAndOut;
            L.m_OutInRatio = PercentageofVsInLoop;
            // With no contact points this divides by zero, the average is NaN, and the comparison
            // returns false.
            PntContactLoopAvg /= NbntcontactLoop;
            return ( PntContactLoopAvg - L.m_P1).sqrMagnitude < (PntContactLoopAvg - L.m_P2).sqrMagnitude;
        }
         return true; 
    }
}
