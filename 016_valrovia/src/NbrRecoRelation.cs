/*
 * Describes how two strokes relate: where the crossing point of their lines falls on each stroke,
 * and the direction from the first stroke's center to the second's. It also scores how well two
 * such relations agree. GetCompCoef multiplies a position factor from GetPosCompCoef_LL by a
 * direction factor from GetDirCompCoef_LL, so every score lies between 0 and 1.
 */
using UnityEngine;

public class NbrRecoRelation
{
    public enum PntPos
    {
        Inside = 0,
        InsideNearEnd = 1,
        AtEnd = 2,
        OutSideNearEnd = 3,
        OutSide = 4
    }

    /// <summary>
    /// Static, so one switch turns the constructor's logging on or off for every instance.
    /// </summary>
    public static bool m_Verbose = false;

    public int m_Stroke1;
    public int m_Side;
    public int m_Stroke2;

    public float m_Strength;
    public PntPos m_PPos1;
    public PntPos m_PPos2;
    public NbrRecoDir m_Dir2From1;

    public bool m_ToNegated;

    // when set, the relation is not taken into account in the comparison
    public bool m_Ignore;


    public NbrRecoRelation()
    {
    }

    public NbrRecoRelation(PntPos _PP1, PntPos _PP2, NbrRecoDir _Dir2From1, int _Stroke1, int _Stroke2, bool _ToNegated=false)
    {
        m_Stroke1 = _Stroke1;
        m_Stroke2   = _Stroke2;
        m_PPos1      = _PP1;
        m_PPos2      = _PP2;
        m_Dir2From1   = _Dir2From1;
        m_ToNegated = _ToNegated;
        if(m_Verbose)
            Debug.Log("Line "+_Stroke1.ToString()+","+_Stroke2.ToString()+" = "+_PP1.ToString()+" , "+ _PP2.ToString());
    }
    /// <summary>
    /// The receiver's positions are passed first to GetPosCompCoef_LL, which is order-sensitive, so
    /// a.GetCompCoef(b) and b.GetCompCoef(a) can differ. Example: Inside against InsideNearEnd,
    /// AtEnd against AtEnd, and the same direction give 0.9 * 1 * 1 = 0.9.
    /// </summary>
    public float GetCompCoef(NbrRecoRelation _KRR)
    {
        float Res;
        
        // if one of the both relations IGNORED 

        if (m_Ignore || _KRR.m_Ignore)
            return 1;

        // When both relations hold OutSide for the same stroke, the position factor is 1, whatever
        // the other pair holds.
        if ((m_PPos1 == PntPos.OutSide && _KRR.m_PPos1 == PntPos.OutSide)
            || (m_PPos2 == PntPos.OutSide && _KRR.m_PPos2 == PntPos.OutSide))
        {
            Res = 1;
        }
        else
        {
            float PosComp1 = NbrRecoRelation.GetPosCompCoef_LL(m_PPos1, _KRR.m_PPos1);
            float PosComp2 = NbrRecoRelation.GetPosCompCoef_LL(m_PPos2, _KRR.m_PPos2);
            Res = PosComp1 * PosComp2;
        }

        float DirComp = NbrRecoRelation.GetDirCompCoef_LL(m_Dir2From1, _KRR.m_Dir2From1);
        Res *= DirComp;
        return Res;
    }

    static float GetPosCompCoef_LL(NbrRecoRelation.PntPos _PP1, NbrRecoRelation.PntPos _PP2)
    {
        // Unlisted pairs score 0; for example (Inside, InsideNearEnd) scores 0.9 while
        // (InsideNearEnd, Inside) scores 0.
        if (_PP1 == _PP2)
            return 1f;

        if (_PP1 == NbrRecoRelation.PntPos.Inside
            && _PP2 == NbrRecoRelation.PntPos.InsideNearEnd)
            return 0.9f;

        if (_PP1 == NbrRecoRelation.PntPos.AtEnd
           && (_PP2 == NbrRecoRelation.PntPos.InsideNearEnd || _PP2==NbrRecoRelation.PntPos.OutSideNearEnd))
            return 0.9f;

        if (_PP1 == NbrRecoRelation.PntPos.OutSide
            && _PP2 == NbrRecoRelation.PntPos.OutSideNearEnd)
            return 0.9f;

        
        return 0f;
    }
    static float GetDirCompCoef_LL(NbrRecoDir _Dir1, NbrRecoDir _Dir2)
    {
        if (_Dir1 == _Dir2)
            return 1f;

        // An integer difference of 1 or 7 between the two values scores 0.95; this is tested
        // before the None case.
        int Diff = Mathf.Abs(_Dir1 - _Dir2);
        if (Diff == 1 || Diff == 7)
            return 0.95f;

        if (_Dir1 == NbrRecoDir.None || _Dir2 == NbrRecoDir.None)
            return 0.9f;

        return 0f;
    }



}
