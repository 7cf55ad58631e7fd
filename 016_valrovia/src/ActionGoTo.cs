/*
 * Moves a GameObject, in world or local space, from where it is when the action starts to a fixed
 * target. Timing and easing are handed to an inner vector interpolation whose update callback
 * writes each value back to the transform.
 */
using System.Numerics;
using UnityEngine;
using VALROVIA.Core.Math;
using Vector3 = UnityEngine.Vector3;

public class ActionGoTo : ActionBase
{
    GameObject m_Go;

    Vector3 m_EndPos = Vector3.zero;
    Vector3 m_StartPos = Vector3.zero;

    Ease m_Fct;
    ActionInterpolateVec3 m_ActInt;

    float m_Speed = 1f;
    bool m_IsLocal;

    public ActionGoTo(GameObject _go, Vector3 _posTogo, float _speed = 1.0f,  Ease _fct = Ease.Linear, bool _local = false)
        : base()
    {
        m_Go = _go;
        m_EndPos = _posTogo;
        m_Speed = _speed;
        m_Fct = _fct;
        m_IsLocal = _local;
    }

    public override void StartAction()
    {
        base.StartAction();
        m_StartPos = (m_IsLocal) ? m_Go.transform.localPosition : m_Go.transform.position;

        // Duration scales with distance: 20 units at speed 1 gives 20 × 0.1 / 1 = 2 seconds, and
        // zero distance gives zero duration.
        float fTime = (UnityEngine.Vector3.Distance(m_StartPos, m_EndPos) * 0.1f) / m_Speed;
        m_ActInt = new ActionInterpolateVec3(m_Fct, m_StartPos, m_EndPos, fTime);
        m_ActInt.m_UpdateValue += () =>
        {
            if (m_Go != null)
            {
                if (!m_IsLocal)
                    m_Go.transform.position = m_ActInt.GetValue();
                else
                    m_Go.transform.localPosition = m_ActInt.GetValue();
            }
        };

        m_ActInt.StartAction();
    }

   

    public override bool Update_LL()
    {
        // Forwarded straight to the inner interpolation, whose result decides when this action
        // ends.
        return m_ActInt.Update_LL();
    }

    public override void EndAction()
    {
        if (m_ActInt != null)
            m_ActInt.EndAction();

        base.EndAction();
    }
}
