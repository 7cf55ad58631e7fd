/*
 * Runs a group of child actions side by side. Each update ticks the Update_LL of every unfinished
 * child, marks those that return false as finished, and reports running until all of them are
 * finished. AddAction grows AAction and FinishedAction together so their indices line up, and
 * StartAction resets the flags and counters before starting every child. Abort either aborts only
 * the unfinished children or, after ForceAbort, aborts all of them and recurses into nested
 * parallels.
 */
using System;
using System.Collections.Generic;

public class ActionParallel : ActionBase
{
    private List<ActionBase> AAction = new List<ActionBase>(16);

    private List<bool> FinishedAction = new List<bool>(16);

    private int NbAction;

    private int NbFinishedAction;

    private bool m_ForceAbort;

    public override void StartAction()
    {
        // Recounted from the list so the count is correct when children were added before a
        // restart. An empty group finishes on its first update because 0 < 0 is false.
        this.NbAction = this.AAction.Count;
        this.NbFinishedAction = 0;
        for (int i = 0; i < this.NbAction; i++)
        {
            this.FinishedAction[i] = false;
        }
        for (int j = 0; j < this.NbAction; j++)
        {
            this.AAction[j].StartAction();
        }
    }

    public void AddAction(ActionBase AB)
    {
        this.AAction.Add(AB);
        this.FinishedAction.Add(false);
        this.NbAction++;
    }

    public void AddAction(Action _Start)
    {
        ActionBase item = ActionDelegate.CreateAct(_Start);
        this.AddAction(item);
    }

    public override bool Update_LL()
    {
        if (this.m_Aborted)
        {
            return false;
        }
        for (int i = 0; i < this.NbAction; i++)
        {
            // A finished child is not ticked again, so NbFinishedAction counts each child only
            // once.
            if (!this.FinishedAction[i] && !this.AAction[i].Update_LL())
            {
                this.FinishedAction[i] = true;
                this.NbFinishedAction++;
            }
        }
        return this.NbFinishedAction < this.NbAction;
    }

    public void GetActionOfType(Type _t, ref List<ActionBase> _LAction)
    {
        for (int i = 0; i < this.AAction.Count; i++)
        {
            if (this.AAction[i].GetType() == _t)
            {
                _LAction.Add(this.AAction[i]);
            }
            if (this.AAction[i] is ActionSerie)
            {
                (this.AAction[i] as ActionSerie).GetActionOfType(_t, ref _LAction);
            }
            else if (this.AAction[i] is ActionParallel)
            {
                (this.AAction[i] as ActionParallel).GetActionOfType(_t, ref _LAction);
            }
        }
    }

    public override void EndAction()
    {
        if (this.m_ForceAbort)
        {
            // Marks every child as done, so the next update returns false.
            this.NbFinishedAction = this.NbAction;
        }
    }

    public override void Abort()
    {
        if (this.m_ForceAbort)
        {
            this.ForceAbort();
            return;
        }
        for (int i = 0; i < this.AAction.Count; i++)
        {
            if (!this.FinishedAction[i] && this.AAction[i] != null)
            {
                this.AAction[i].Abort();
            }
        }
        base.Abort();
        this.Update_LL();
    }

    public void ForceAbort()
    {
        this.m_ForceAbort = true;
        for (int i = 0; i < this.AAction.Count; i++)
        {
            if (this.AAction[i] != null)
            {
                // Nested parallels get ForceAbort rather than Abort, so the forced flag spreads
                // down and finished children are aborted too.
                if (this.AAction[i] is ActionParallel)
                {
                    ((ActionParallel)this.AAction[i]).ForceAbort();
                }
                else
                {
                    this.AAction[i].Abort();
                }
            }
        }
        base.Abort();
    }
}
