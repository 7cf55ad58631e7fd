/*
 * Defers building an action until it first runs. The factory is stored, and on the first
 * DoActionEvent after StartAction it is called and its result is started. Every later update is
 * forwarded to that action's Update_LL, whose return decides when this wrapper ends, and
 * EndActionEvent forwards EndAction to it.
 */
using UnityEngine;

public class ActionInsertAction : ActionDelegate
{
    private ActionBase m_ActToCreate;

    private bool m_Started;

    public event ActDel m_Func;

    public delegate ActionBase ActDel();

    public ActionInsertAction(ActionInsertAction.ActDel _func)
    {
        this.m_Aborted = false;
        this.m_Func = _func;
        base.StartActionEvent += delegate
        {
        };
        base.DoActionEvent += delegate
        {
            if (!this.m_Started)
            {
                this.m_ActToCreate = (this.m_Func)();
                this.m_Started = true;
                this.m_ActToCreate.StartAction();
            }
            return this.m_ActToCreate.Update_LL();
        };
        base.EndActionEvent += delegate
        {
            this.m_ActToCreate.EndAction();
        };
    }

    public override void StartAction()
    {
        this.m_Started = false;
        base.StartAction();
    }

    public override void Abort()
    {
        // Marks the wrapper as started so that a following update does not call the factory a
        // second time.
        this.m_Started = true;
        if (this.m_ActToCreate == null)
        {
            this.m_ActToCreate = (this.m_Func)();
        }
        this.m_ActToCreate.Abort();
        base.Abort();
    }
}
