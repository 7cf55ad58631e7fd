/*
 * Tweens a Vector2 through two per-axis float tweens in an ActionParallel that is created anew on
 * each StartAction. Each axis callback writes its component into m_Result before this action's
 * callback fires. Ending takes two steps: the update that sees the parallel finish still returns
 * true, and the next one calls EndAction, which snaps to the end vector, fires the callback and
 * returns false.
 */
using VALROVIA.Core.Math;
using UnityEngine;

public class ActionInterpolateVec : ActionBase
{
    /// <summary>
    /// Reads zero until the first update, because the axis callbacks only write into it from then
    /// on.
    /// </summary>
    private Vector2 m_Result = Vector2.zero;

    private Vector2 m_StartValue = Vector2.zero;

    private Vector2 m_EndValue = Vector2.zero;

    private bool m_DoAction;

    private float m_Duration;

    private Ease m_InterpolType;

    /// <summary>
    /// Stamped in StartAction together with the child tweens, which share m_Duration, so
    /// GetProgression follows them; for example, duration 4 and 1 second in give 0.25.
    /// </summary>
    private float m_StartTime;

    private ActionParallel m_ActP;

    public event Fct m_UpdateValue;

    public delegate void Fct();

    public ActionInterpolateVec(Ease _fct, Vector2 _startV, Vector2 _endV, float _duration, ActionInterpolateVec.Fct _func = null)
    {
        this.m_StartValue = _startV;
        this.m_EndValue = _endV;
        this.m_Duration = _duration;
        this.m_InterpolType = _fct;
        this.m_UpdateValue = _func;
    }

    public float GetProgression()
    {
        return Mathf.Clamp((Time.time - this.m_StartTime) / this.m_Duration, 0f, 1f);
    }

    public override void StartAction()
    {
        this.m_StartTime = Time.time;
        this.m_DoAction = true;
        this.m_ActP = new ActionParallel();
        ActionInterpolate ActInterX = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.x, this.m_EndValue.x, this.m_Duration, null);
        ActionInterpolate ActInterY = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.y, this.m_EndValue.y, this.m_Duration, null);
        ActInterX.m_UpdateValue += delegate
        {
            this.m_Result.x = ActInterX.GetValue();
        };
        ActInterY.m_UpdateValue += delegate
        {
            this.m_Result.y = ActInterY.GetValue();
        };
        this.m_ActP.AddAction(ActInterX);
        this.m_ActP.AddAction(ActInterY);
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

    public Vector2 GetValue()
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
        // Null until StartAction has built the parallel.
        if (this.m_ActP != null)
        {
            this.m_ActP.Abort();
        }
        base.Abort();
    }
}
