using UnityEngine;

/// <summary>
/// Animation keyframe holding a position, alpha, time, zoom and rotation; the short constructor
/// leaves zoom at one and rotation at zero.
/// </summary>
public class PosTarget
{
    public Vector2 m_P;
    public float m_Alpha;
    /// <summary>
    /// Time in seconds from the animation start; ActionShowText interpolates between consecutive
    /// keyframes by this value.
    /// </summary>
    public float m_Time;
    public Vector2 m_Zoom;
    public float m_RotAngle;
    public bool m_RotOnCenter;

    public PosTarget(Vector2 _P, float _Time, float _Alpha = 1f)
    {
        m_P = _P;
        m_Time = _Time;
        m_Alpha = _Alpha;
        m_Zoom = Vector2.one;
    }

    public PosTarget(Vector2 _P, Vector2 _Zoom, float _Time, float _Alpha = 1f, float _RotAngle = 0f, bool _RotOnCenter = false)
    {
        m_P = _P;
        m_Time = _Time;
        m_RotAngle = _RotAngle;
        m_RotOnCenter = _RotOnCenter;
        m_Alpha = _Alpha;
        m_Zoom = _Zoom;
    }
}
