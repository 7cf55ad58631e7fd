/*
 * Measures how far a mask lies from one start point along 32 rays spread evenly around a circle,
 * for drawing as a compass of hit points.
 */
using UnityEngine;

public class SgCompass
{
    /// <summary>
    /// Shared by all instances; the rays are 2π/32 apart, which is 11.25 degrees.
    /// </summary>
    private static int m_NbAngle = 32;

    public float[] m_ADistance;

    public float GetNbAngle()
    {
        return m_NbAngle;
    }

    public float GetAngle(int i)
    {
        return i*2*Mathf.PI/ m_NbAngle;
    }

    public float GetDist(int i)
    {
        return m_ADistance[i];
    }
    public P2i GetEndPnt(P2i _StartPnt,int whichAngle,float Dist)
    {
        float rAngle = GetAngle(whichAngle);
        int EndX = Mathf.RoundToInt(_StartPnt.x + Dist * Mathf.Cos(rAngle));
        int EndY = Mathf.RoundToInt(_StartPnt.y + Dist * Mathf.Sin(rAngle));
        return new P2i(EndX,EndY);   
    }

    // Return du depth if detection or float.MaxValue
    public static float DetectMaskOnALine(SgSignal<float> _Mask, P2i _StartPnt, P2i _EndPnt)
    {
        foreach(P2i p in new SgParser(_StartPnt, _EndPnt, _Mask.GetRect2i()))
        {
            if (_Mask.Get(p) > 0)
            {
                return P2i.Distance(_StartPnt, p);
            }
        }
        return float.MaxValue;
    }


    /// <summary>
    /// Allocates a fresh distance for each angle on every call, and GetDist needs this to have run.
    /// For example, angle 8 from (64,64) with Dist 64 ends at (64,128).
    /// </summary>
    public void ComputeCompass(SgSignal<float> _Mask, P2i _StartPnt, float Dist)
    {
        m_ADistance = new float[m_NbAngle];
        for (int i = 0; i < m_NbAngle; i++)
        {
            P2i p=GetEndPnt(_StartPnt,i,Dist);
            m_ADistance[i] = DetectMaskOnALine(_Mask,_StartPnt, p);
        }
    }

}
