/*
 * Tweens a GameObject's local scale from its scale when the action starts to a fixed target, over
 * a duration and with an easing curve from Interpolation. StartAction records the start time and
 * re-reads the scale. Update_LL blends the two scales each frame and invokes the optional
 * callback, and EndAction or Abort snap the scale to the target.
 */
using UnityEngine;
using VALROVIA.Core.Math;

public class ActionScaleGameObject : ActionBase
{
    public delegate void Fct();

    private GameObject m_GameObject;
    private float m_Duration;
    private Vector3 m_StartValue = Vector3.zero;
    private Vector3 m_EndValue = Vector3.zero;
    private float m_StartTime;
    private Ease m_InterpolType;

    public event Fct m_UpdateValue;

    public ActionScaleGameObject(GameObject _GO, Ease _fct, Vector3 _endV, float _duration, Fct _UpdateFunc = null)
    {
        m_GameObject = _GO;
        // StartAction overwrites this value, so the tween begins from the scale at start time, not
        // at construction.
        m_StartValue = m_GameObject.transform.localScale;
        m_EndValue = _endV;
        m_Duration = _duration;
        m_InterpolType = _fct;
        m_UpdateValue = _UpdateFunc;
    }

    public override void StartAction()
    {
        m_StartTime = Time.time;
        m_StartValue = m_GameObject.transform.localScale;
    }

    public float GetProgression()
    {
        // Fraction of the duration elapsed, clamped to 0..1; for example, 0.5 s into a 2 s tween
        // gives 0.25.
        return Mathf.Clamp((Time.time - m_StartTime) / m_Duration, 0, 1);
    }

    public override bool Update_LL()
    {
        float currentTime = Time.time - m_StartTime;

        // Once the elapsed time reaches the duration, EndAction snaps the scale to the end value
        // and returning false ends the action.
        if (currentTime >= m_Duration)
        {
            EndAction();
            return false;
        }
        else
        {
            float interpValue = 0f;
            // Eased weight from 0 to 1 for the elapsed time; the two scales are then blended
            // linearly by it.
            interpValue = Interpolation.Interpolate(0f, 1f, currentTime, m_Duration, m_InterpolType);
            m_GameObject.transform.localScale = (1f - interpValue) * m_StartValue + interpValue * m_EndValue;
            if (m_UpdateValue != null)
                m_UpdateValue();
        }

        return true;
    }

    public override void Abort()
    {
        // Abort snaps to the end scale without invoking the update callback, unlike EndAction.
        m_GameObject.transform.localScale = m_EndValue;
        base.Abort();
    }

    public override void EndAction()
    {
        m_GameObject.transform.localScale = m_EndValue;
        if (m_UpdateValue != null)
            m_UpdateValue();
    }
}
