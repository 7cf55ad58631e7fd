/*
 * Builds the pairwise relations between recognized strokes. ComputeStrokeRelation visits every
 * pair i < j and calls ComputeLink_LL. For two line strokes, that method intersects their infinite
 * lines and classifies the crossing point on each with WhereIsPntInLine_LL; for every pair it
 * takes a direction between the stroke centers from GetDir_LL. SetDistEquality must run first,
 * because the classification compares distances against the static thresholds it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

public class NbrRecoRelationFunc
{
    /// <summary>
    /// Compared with a squared length, so center offsets shorter than about 0.141 give
    /// NbrRecoDir.None.
    /// </summary>
    const float c_TooNearSquaredThreshold = 0.02f;

    public static float m_DistSame;  // same position
    public static float m_DistNear;  // near a limit, but not too close

    /// <summary>
    /// The two fields are static, so this setting applies to every instance; the near band is twice
    /// the same band.
    /// </summary>
    public void SetDistEquality(float _DistSame)
    {
        m_DistSame = _DistSame;
        m_DistNear = 2 * m_DistSame;
    }

    /// <summary>
    /// Example with m_DistSame 1 (so m_DistNear 2) and a segment from (0,0) to (10,0): (0.5,0) is
    /// AtEnd, (1.5,0) is InsideNearEnd, (-1.5,0) is OutSideNearEnd because d2 is 11.5, (5,0) is
    /// Inside and (15,0) is OutSide.
    /// </summary>
    NbrRecoRelation.PntPos WhereIsPntInLine_LL (Vector2 _P, Vector2 _P1, Vector2 _P2)
    {
        float d1 = Vector2.Distance(_P, _P1);
        float d2 = Vector2.Distance(_P, _P2);
        float d12 = Vector2.Distance(_P1, _P2);

        if (d1 <= m_DistSame || d2 <= m_DistSame)
            return NbrRecoRelation.PntPos.AtEnd;

        if (d1 <= m_DistNear)
        {
            if (d2 < d12)
                return NbrRecoRelation.PntPos.InsideNearEnd;
            else
                return NbrRecoRelation.PntPos.OutSideNearEnd;
        }
        if (d2 <= m_DistNear)
        {
            if (d1 < d12)
                return NbrRecoRelation.PntPos.InsideNearEnd;
            else
                return NbrRecoRelation.PntPos.OutSideNearEnd;
        }

        if (d1 > d12 || d2 > d12) return NbrRecoRelation.PntPos.OutSide;

        return NbrRecoRelation.PntPos.Inside;
    }

    static NbrRecoDir GetDir_LL(Vector2 _From, Vector2 _To)
    {
        Vector2 v = _To - _From;

        if (v.SqrMagnitude() < NbrRecoRelationFunc.c_TooNearSquaredThreshold)
            return NbrRecoDir.None;

        // A main axis is picked when one component is at least twice the other; for example (1,3)
        // is N, (1,1) is NE and (3,-1) is E.
        if (v.y >= 2 * Mathf.Abs(v.x)) return NbrRecoDir.N;
        if (v.y <= -2 * Mathf.Abs(v.x)) return NbrRecoDir.S;

        if (v.x >= 2 * Mathf.Abs(v.y)) return NbrRecoDir.E;
        if (v.x <= -2 * Mathf.Abs(v.y)) return NbrRecoDir.O;

        if (v.x > 0)
        {
            if (v.y > 0) return NbrRecoDir.NE;
            else return NbrRecoDir.SE;
        }
        else
        {
            if (v.y > 0) return NbrRecoDir.NO;
            else return NbrRecoDir.SO;
        }
    }

    NbrRecoRelation ComputeLink_LL(List<NbrRecoStrokeBase> _LStk, int _S1, int _S2)
    {
        NbrRecoRelation.PntPos PP1, PP2;
        NbrRecoDir Dir;
        NbrRecoStrokeBase S1 = _LStk[_S1];
        NbrRecoStrokeBase S2 = _LStk[_S2];
        if (S1==null ||  S2==null)
            return null;

        NbrRecoStrokeLine L1, L2;

        Vector2 IntersecPos = Vector2.zero;

        bool ToNegate;


        // A pair with a non-line stroke gets OutSide for both positions, and so does a pair for
        // which IntersectLineLine returns false.
        if (!(S1 is NbrRecoStrokeLine) 
            || !(S2 is NbrRecoStrokeLine))
        {
            PP2 = PP1 = NbrRecoRelation.PntPos.OutSide;
        }
        else
        {
            L1 = (S1 as NbrRecoStrokeLine);
            L2 = (S2 as NbrRecoStrokeLine);

            if (!VALROVIA.Core.Math.GeometryUtil.IntersectLineLine(ref IntersecPos, L1.m_P1, L1.m_P2, L2.m_P1, L2.m_P2))
            {
                PP2 = PP1 = NbrRecoRelation.PntPos.OutSide;
            }
            else
            {
                PP1 = WhereIsPntInLine_LL(IntersecPos, L1.m_P1, L1.m_P2);
                PP2 = WhereIsPntInLine_LL(IntersecPos, L2.m_P1, L2.m_P2);
            }
        }
        Dir = GetDir_LL(S1.GetCenter(), S2.GetCenter());

        ToNegate = S1.m_IsNegated || S2.m_IsNegated;

        return new NbrRecoRelation(PP1, PP2, Dir, _S1, _S2, ToNegate);
    }


    /// <summary>
    /// The result is triangular: row i holds the relations to j = i+1 .. n-1, so pair (i, j) sits
    /// at LLRes[i][j - i - 1] and the last row is empty. Null entries from ComputeLink_LL are kept
    /// so that these indexes hold.
    /// </summary>
    public List<List<NbrRecoRelation>> ComputeStrokeRelation(List<NbrRecoStrokeBase> _LStk)
    {
        List<List<NbrRecoRelation>> LLRes = new List<List<NbrRecoRelation>>();

        for (int i = 0; i < _LStk.Count; i++)
        {
            List<NbrRecoRelation> LR = new List<NbrRecoRelation>();
            for (int j = 0; j < _LStk.Count; j++)
            {
                if (i < j)
                {
                    NbrRecoRelation L = ComputeLink_LL(_LStk, i, j);
                    // A pair is marked ignored when either non-null stroke has m_TestTheRelations
                    // off, which makes GetCompCoef return 1 for it.
                    if (L != null
                        && ((_LStk[i]!=null && !_LStk[i].m_TestTheRelations)
                        || (_LStk[j]!=null && !_LStk[j].m_TestTheRelations)))
                    {
                        L.m_Ignore = true;
                    }
                    LR.Add(L);
                }
            }
            LLRes.Add(LR);
        }
        return LLRes;
    }
}
