/*
 * Tweens a Vector3 by building x, y and z float tweens inside a new ActionParallel on each
 * StartAction. Each tween writes its component of m_Result, and after every parallel update this
 * action's callback fires. Once the parallel is done, the following update calls EndAction to set
 * the exact end vector, fire the callback once more and return false, so this action lasts one
 * update longer than its children.
 */
using VALROVIA.Core.Math;
using UnityEngine;

public class ActionInterpolateVec3 : ActionBase
{
    /// <summary>
    /// Stays zero until the first update, because the axis callbacks only run from then on.
    /// </summary>
    private Vector3 m_Result = Vector3.zero;

    private Vector3 m_StartValue = Vector3.zero;

    private Vector3 m_EndValue = Vector3.zero;

    private bool m_DoAction;

    private float m_Duration;

    private Ease m_InterpolType;

    private float m_StartTime;

    private ActionParallel m_ActP;

    public event Fct m_UpdateValue;

    public delegate void Fct();

    public ActionInterpolateVec3(Ease _fct, Vector3 _startV, Vector3 _endV, float _duration, ActionInterpolateVec3.Fct _func = null)
    {
        this.m_StartValue = _startV;
        this.m_EndValue = _endV;
        this.m_Duration = _duration;
        this.m_InterpolType = _fct;
        this.m_UpdateValue = _func;
    }

    public float GetProgression()
    {
        // Progress as a 0-to-1 fraction of m_Duration since StartAction; for example, duration 2
        // with 3 seconds elapsed clamps to 1.
        return Mathf.Clamp((Time.time - this.m_StartTime) / this.m_Duration, 0f, 1f);
    }

    public override void StartAction()
    {
        this.m_StartTime = Time.time;
        this.m_DoAction = true;
        this.m_ActP = new ActionParallel();
        ActionInterpolate ActInterX = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.x, this.m_EndValue.x, this.m_Duration, null);
        ActionInterpolate ActInterY = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.y, this.m_EndValue.y, this.m_Duration, null);
        ActionInterpolate ActInterZ = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.z, this.m_EndValue.z, this.m_Duration, null);
        ActInterX.m_UpdateValue += delegate
        {
            this.m_Result.x = ActInterX.GetValue();
        };
        ActInterY.m_UpdateValue += delegate
        {
            this.m_Result.y = ActInterY.GetValue();
        };
        ActInterZ.m_UpdateValue += delegate
        {
            this.m_Result.z = ActInterZ.GetValue();
        };
        this.m_ActP.AddAction(ActInterX);
        this.m_ActP.AddAction(ActInterY);
        this.m_ActP.AddAction(ActInterZ);
        // Starting the parallel starts each child, and each child stamps its start time in the
        // same frame as m_StartTime.
        this.m_ActP.StartAction();
    }

    public override bool Update_LL()
    {
        if (!this.m_DoAction)
        {
            this.EndAction();
            return false;
        }
        this.m_DoAction = this.m_ActP.Update_LL();
        if (this.m_UpdateValue != null)
        {
            this.m_UpdateValue();
        }
        return true;
    }

    public Vector3 GetValue()
    {
        return this.m_Result;
    }

    public override void EndAction()
    {
        this.m_Result = this.m_EndValue;
        if (this.m_UpdateValue != null)
        {
            this.m_UpdateValue();
        }
    }

    public override void Abort()
    {
        // An Abort that comes before StartAction finds no parallel, so only the base Abort runs.
        if (this.m_ActP != null)
        {
            this.m_ActP.Abort();
        }
        base.Abort();
    }
}
