/*
 * Tweens a Color by splitting it into four float tweens, one per channel, run side by side in an
 * ActionParallel built fresh on every StartAction. Each channel's callback writes its value into
 * m_Result, and this action's own callback then fires once per update. When the parallel reports
 * it is done, the next update calls EndAction, which sets the exact end colour and fires the
 * callback again, and returns false.
 */
using VALROVIA.Core.Math;
using UnityEngine;

public class ActionInterpolateColor : ActionBase
{
    /// <summary>
    /// Holds black until the first update, so GetValue called before then returns black rather than
    /// the start colour.
    /// </summary>
    private Color m_Result = Color.black;

    private Color m_StartValue = Color.black;

    private Color m_EndValue = Color.black;

    private bool m_DoAction;

    private float m_Duration;

    private Ease m_InterpolType;

    private ActionParallel m_ActP;

    public event Fct m_UpdateValue;

    public delegate void Fct();

    public ActionInterpolateColor(Ease _fct, Color _startV, Color _endV, float _duration, ActionInterpolateColor.Fct _func = null)
    {
        this.m_StartValue = _startV;
        this.m_EndValue = _endV;
        this.m_Duration = _duration;
        this.m_InterpolType = _fct;
        this.m_UpdateValue = _func;
    }

    public override void StartAction()
    {
        this.m_DoAction = true;
        this.m_ActP = new ActionParallel();
        ActionInterpolate ActInterR = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.r, this.m_EndValue.r, this.m_Duration, null);
        ActionInterpolate ActInterG = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.g, this.m_EndValue.g, this.m_Duration, null);
        ActionInterpolate ActInterB = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.b, this.m_EndValue.b, this.m_Duration, null);
        ActionInterpolate ActInterA = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.a, this.m_EndValue.a, this.m_Duration, null);
        ActInterR.m_UpdateValue += delegate
        {
            this.m_Result.r = ActInterR.GetValue();
        };
        ActInterG.m_UpdateValue += delegate
        {
            this.m_Result.g = ActInterG.GetValue();
        };
        ActInterB.m_UpdateValue += delegate
        {
            this.m_Result.b = ActInterB.GetValue();
        };
        ActInterA.m_UpdateValue += delegate
        {
            this.m_Result.a = ActInterA.GetValue();
        };
        this.m_ActP.AddAction(ActInterR);
        this.m_ActP.AddAction(ActInterG);
        this.m_ActP.AddAction(ActInterB);
        this.m_ActP.AddAction(ActInterA);
        this.m_ActP.StartAction();
    }

    public override bool Update_LL()
    {
        if (!this.m_DoAction)
        {
            this.EndAction();
            return false;
        }
        // On the frame the parallel finishes, each channel's own EndAction has already written its
        // end value, so m_Result is final. This action still returns true once more and ends on
        // the following update.
        this.m_DoAction = this.m_ActP.Update_LL();
        if (this.m_UpdateValue != null)
        {
            this.m_UpdateValue();
        }
        return true;
    }

    public Color GetValue()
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
        // Before StartAction there is no parallel yet, so only the base Abort runs.
        if (this.m_ActP != null)
        {
            this.m_ActP.Abort();
        }
        base.Abort();
    }
}
