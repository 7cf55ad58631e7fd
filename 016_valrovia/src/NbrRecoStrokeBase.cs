/*
 * Base for recognized strokes. It holds the point list and the negation and relation-test flags,
 * and measures its length as the sum of point-to-point distances. Its geometry methods return zero
 * vectors or null, and subclasses override them.
 */
using System.Collections.Generic;
using UnityEngine;

public class NbrRecoStrokeBase
{
    public List<NbrRecoPnt> m_LPnt = new List<NbrRecoPnt>();

    public bool m_IsNegated;

    public bool m_TestTheRelations=true;

    public virtual float GetLength()
    {
        float D = 0;
        for(int i=1; i< m_LPnt.Count; i++) 
        {
            float DPartial = Vector2.Distance(m_LPnt[i-1], m_LPnt[i]);
            D += DPartial;
        }
        return D;
    }
    public virtual Vector2 GetCenter()
    {
        return Vector2.zero;
    }
    public virtual Vector2 GetEnd1()
    {
        return Vector2.zero;
    }
    public virtual Vector2 GetEnd2()
    {
        return Vector2.zero;
    }
    /// <summary>
    /// 1 selects End1; any other value selects End2.
    /// </summary>
    public virtual Vector2 GetEnd(int i)
    {
        if (i == 1)
            return GetEnd1();
        else
            return GetEnd2();
    }
    public void Validate()
    {
        foreach (NbrRecoPnt P in m_LPnt)
            P.m_Used = true;
    }
    public virtual NbrRecoStrokeBase CreateInvertHorizontal()
    {
        return null;
    }
}
