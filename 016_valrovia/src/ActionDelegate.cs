/// <summary>
/// Turns plain callbacks into an action: StartActionEvent fires on start, then every update calls
/// OnUpdated and DoActionEvent, whose return value says whether to keep going, and with no
/// DoActionEvent it stops. The stop takes effect one update late: the update that gets false still
/// returns true, and the next one calls EndActionEvent and returns false. Abort fires each callback
/// still set once and clears it, so the base Abort's own EndAction call finds nothing left to run.
/// The CreateAct helpers build instances with the callbacks already attached.
/// </summary>
public class ActionDelegate : ActionBase
{
    public delegate bool BoolDelegate();

    public System.Action StartActionEvent;

    public event BoolDelegate DoActionEvent;

    public System.Action EndActionEvent;

    public System.Action OnUpdated;

    public bool m_DoAction;

    public ActionDelegate()
    {

    }

    public override void StartAction()
    {
        if(StartActionEvent != null)
            StartActionEvent();
        m_DoAction = true;
    }

    public override bool Update_LL()
    {
        if (m_DoAction == false)
        {
            EndAction();
            return false;
        }
        if (OnUpdated != null)
            OnUpdated();
        
        
        if (DoActionEvent != null)
        {
            m_DoAction = DoActionEvent();
        }
        else
        {
            m_DoAction = false;
        }

        return true;
    }


    public override void EndAction()
    {
        if(EndActionEvent != null)
            EndActionEvent();
    }

    public override void Abort()
    {
        if (StartActionEvent != null)
        {
            StartActionEvent();
            StartActionEvent = null;
        }
        if (DoActionEvent != null)
        {
            DoActionEvent();
            DoActionEvent = null;
        }
        if (EndActionEvent != null)
        {
            EndActionEvent();
            EndActionEvent = null;
        }

        base.Abort();
    }
    
    static public ActionDelegate CreateAct(System.Action _start)
    {
        ActionDelegate ActDele = new ActionDelegate();
        ActDele.StartActionEvent += _start;
        return ActDele;
    }

    static public ActionDelegate CreateAct(System.Action _start, ActionDelegate.BoolDelegate _update, System.Action _end)
    {
        ActionDelegate ActDele = new ActionDelegate();
        ActDele.StartActionEvent += _start;
        ActDele.DoActionEvent += _update;
        ActDele.EndActionEvent += _end;
        return ActDele;
    }
}
