/*
 * Tweens one float over time. StartAction stamps Time.time, and each Update_LL turns the elapsed
 * time into an eased offset from the start value and fires the callback. Once the duration has
 * passed, EndAction sets the exact end value and fires the callback once more, and the update
 * returns false. Pause captures progress so it can be restored later.
 */
using VALROVIA.Core.Math;
using UnityEngine;

public class ActionInterpolate : ActionBase
{
    private float m_Result;

    private float m_Duration;

    private float m_StartTime;

    private float m_StartValue;

    private float m_EndValue;

    private Ease m_InterpolType;

    public event Fct m_UpdateValue;

    private float m_Progression;

    public delegate void Fct();

    public ActionInterpolate(Ease _fct, float _startV, float _endV, float _duration, ActionInterpolate.Fct _func = null)
    {
        this.m_StartValue = _startV;
        this.m_EndValue = _endV;
        this.m_Duration = _duration;
        this.m_InterpolType = _fct;
        this.m_UpdateValue = _func;
    }

    public override void StartAction()
    {
        this.m_StartTime = Time.time;
    }

    public float GetProgression()
    {
        return Mathf.Clamp((Time.time - this.m_StartTime) / this.m_Duration, 0f, 1f);
    }

    public void SetProgression(float _p)
    {
        // Rewinds the start so that elapsed time equals p times the duration; for example,
        // duration 2 and p 0.5 at time 10 give a start of 9.
        this.m_StartTime = _p * -this.m_Duration + Time.time;
    }

    public override bool Update_LL()
    {
        float elapsed = Time.time - this.m_StartTime;
        if (elapsed >= this.m_Duration)
        {
            this.EndAction();
            return false;
        }
        float range = this.m_EndValue - this.m_StartValue;
        // The eased offset runs from 0 to the range and is added to the start value; for example,
        // start 10 and end 30 give a range of 20.
        this.m_Result = this.m_StartValue + Interpolation.Interpolate(0f, 0f + range, elapsed, this.m_Duration, this.m_InterpolType);
        if (this.m_UpdateValue != null)
        {
            this.m_UpdateValue();
        }
        return true;
    }

    public void Pause(bool _value)
    {
        if (_value)
        {
            // Pause(true) only records the clamped 0-to-1 fraction, and the caller must withhold
            // updates while paused. Pause(false) then moves the start time so progress resumes
            // from that fraction.
            this.m_Progression = this.GetProgression();
            return;
        }
        this.SetProgression(this.m_Progression);
    }

    public float GetValue()
    {
        return this.m_Result;
    }

    public override void Abort()
    {
        float range = this.m_EndValue - this.m_StartValue;
        this.m_Result = this.m_StartValue + Interpolation.Interpolate(0f, 0f + range, 1f, this.m_Duration, this.m_InterpolType);
        base.Abort();
    }

    public override void EndAction()
    {
        this.m_Result = this.m_EndValue;
        if (this.m_UpdateValue != null)
        {
            this.m_UpdateValue();
        }
    }
}
