using System.Collections.Generic;
using System;

/// <summary>
/// Runs its actions one after another; with looping on it restarts from the first action after the
/// last one ends.
/// </summary>
public class ActionSerie : ActionBase
{
    private List<ActionBase> AAction = new List<ActionBase>(16);
    private int NbAction;
    private int CurrentAction = -1;
    public bool m_IsLooping;

    //-----------------------------------------------------------------------
    // add an action at the last position
    public void AddAction(ActionBase AB)
    {
        AAction.Add(AB);
        // NbAction is counted apart from the list so RemoveLastAction can shorten the run without
        // removing the element.
        NbAction++;
    }

    public void AddAction(System.Action _Start)
    {
        ActionBase act = ActionDelegate.CreateAct(_Start);
        this.AddAction(act);
    }

    //-----------------------------------------------------------------------
    // start the first action
    public override void StartAction()
    {
        if (NbAction > 0)
        {
            CurrentAction = 0;
            AAction[0].StartAction();
        }
    }

    //-----------------------------------------------------------------------
    // remove all the queue actions
    public void RemoveAllAction()
    {
        AAction.Clear();
        NbAction = 0;
        CurrentAction = -1;
    }

    //-----------------------------------------------------------------------
    // remove the last one in the queue
    public void RemoveLastAction()
    {
        // Only the count shrinks; the element stays in the list and GetActionOfType still sees it.
        if (NbAction > 0)
            NbAction--;

        // If the running action is now beyond the count, the serie stops updating.
        if (CurrentAction >= NbAction)
            CurrentAction = -1;
    }

    //-----------------------------------------------------------------------
    // update
    public override bool Update_LL()
    {
        if (m_Aborted)
            return false;

        // no data, no update
        if (CurrentAction == -1)
            return false;

        // update current action
        bool CanContinue = AAction[CurrentAction].Update();

        // continue the current action ?
        if (CanContinue)
            return true;

        // pass to the next action in the queue
        CurrentAction++;

        // there is no more action, serie is finished
        if (CurrentAction >= NbAction)
        {
            if(m_IsLooping == false)
            {
                // Restores the count to the full list so a later StartAction runs every stored
                // action again.
                NbAction = AAction.Count;
                return false;
            }else{
                // Looping restarts from the first action; the next update continues from there.
                StartAction();
                return true;
            }    
        }

        // start the new current action
        AAction[CurrentAction].StartAction();

        // another update calm !
        // short Updates for more accurate actions
        return Update_LL();
    }

    //-----------------------------------------------------------------------
    // update
    public override bool FixedUpdate_LL()
    {
        if (m_Aborted)
            return false;

        // no data, no update
        if (CurrentAction == -1)
            return false;

        // update current action
        bool CanContinue = AAction[CurrentAction].FixedUpdate();

        // continue the current action ?
        if (CanContinue)
            return true;

        // pass to the next action in the queue
        CurrentAction++;

        // there is no more action, serie is finished
        if (CurrentAction >= NbAction)
        {
            // Unlike Update_LL, a finished fixed-step serie empties its queue, so it cannot be
            // restarted.
            RemoveAllAction();
            return false;
        }

        // start the new current action
        AAction[CurrentAction].StartAction();

        // another update calm !
        // short Updates for more accurate actions
        return FixedUpdate_LL();
    }

    public int GetNbAction()
    {
        return AAction.Count;
    }

    public int GetCurrentAction()
    {
        return CurrentAction;
    }

    // Return in the _LAction param all the action matching the type _t 
    public void GetActionOfType(Type _t, ref List<ActionBase> _LAction)
    {
        for (int i = 0; i < AAction.Count; i++)
        {
            if (AAction[i].GetType() == _t)
                _LAction.Add(AAction[i]);

            // Nested series and parallels are searched recursively, so the result includes actions
            // at any depth.
            if (AAction[i] is ActionSerie)
                (AAction[i] as ActionSerie).GetActionOfType(_t, ref _LAction);
            else if (AAction[i] is ActionParallel)
                (AAction[i] as ActionParallel).GetActionOfType(_t, ref _LAction);
        }
    }

    public override void Abort()
    {
        m_Aborted = true;
        for (int i = 0; i < AAction.Count; i++)
        {
            AAction[i].Abort();
        }

        base.Abort();
        // One more update after aborting sees m_Aborted and returns false, ending the serie at
        // once.
        Update_LL();
    }
}
