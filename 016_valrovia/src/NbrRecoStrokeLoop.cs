/*
 * Represents a loop stroke by a centre and radius, which are either given directly or derived from
 * points by ComputeCenter; mirroring negates only the centre's x and keeps the negation flag.
 */
using UnityEngine;
using System.Collections.Generic;


public class NbrRecoStrokeLoop : NbrRecoStrokeBase
{
    public float    m_Radius;
    public Vector2  m_Center = Vector2.zero;

    public NbrRecoStrokeLoop(List<NbrRecoPnt> _LP)
    {
        m_LPnt.AddRange(_LP);
    }

    public NbrRecoStrokeLoop( float _CenterX, float _CenterY, float _Radius, bool _Negate = false )
    {
        m_Center = new Vector2(_CenterX, _CenterY);
        m_Radius = _Radius;
        m_IsNegated = _Negate;
    }

    public override NbrRecoStrokeBase CreateInvertHorizontal()
    {
        return new NbrRecoStrokeLoop( -m_Center.x, m_Center.y, m_Radius, m_IsNegated );
    }

    public override float GetLength()
    {
        float R = 0.0f;
        for(int i=1; i<m_LPnt.Count; i++)
        {
            R += Vector2.Distance(m_LPnt[i-1], m_LPnt[i]);
        }
        return R;
    }

    public override Vector2 GetCenter()
    {
        return m_Center;
    }

    public override Vector2 GetEnd1()
    {
        // Requires a non-empty m_LPnt.
        return m_LPnt[0];
    }

    public override Vector2 GetEnd2()
    {
        return m_LPnt[m_LPnt.Count-1];
    }

    public void ComputeCenter()
    {
        m_Center = Vector2.zero;
        for(int i=0; i<m_LPnt.Count; i++)
        {
            // Dividing each point by the count as it is added makes the sum equal the mean.
            m_Center += (Vector2)m_LPnt[i] / m_LPnt.Count;
        }
        float D = 0;
        for(int i=0; i<m_LPnt.Count; i++)
        {
            D += (m_LPnt[i] - m_Center).sqrMagnitude;
        }
        // m_Radius holds the mean squared distance, not a distance; points (0,0) and (4,0) give
        // centre (2,0) and m_Radius 4.
        m_Radius = D / m_LPnt.Count;
    }

    public float GetLoopCoefForModel( NbrRecoStrokeLoop _ModelLoop )
    {
        float Coef = 1.0f;
        return Coef;
    }

}
