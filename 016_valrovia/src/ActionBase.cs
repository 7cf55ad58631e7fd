using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for timed actions. An override returns false from Update_LL or FixedUpdate_LL to finish.
/// </summary>
public class ActionBase
{
    public ActionMgr m_Root;
    
    protected float m_UpdateTime;
    protected float m_FixedUpdateTime;

    protected bool m_ToTheEnd;
    protected bool m_Aborted; // added this to know if the animation was ended by the user
    
    public bool IsAborted
    {
        get { return m_Aborted; }
    }

    // called at the beginning of the action
    public virtual void StartAction()
    {
        // Restarting clears the run-to-end flag. m_Aborted stays as it was.
        m_ToTheEnd = false;
    }

    // update the action , returns true if the the action is not done yet
    public virtual bool Update_LL()
    {
        return true; // action must return false to terminate
    }

    // called each frame,  call update_LL
    public bool Update()
    {
        // A second call in the same frame returns true without stepping, so an action advances at
        // most once per frame.
        if (!m_ToTheEnd && Time.time == m_UpdateTime)
        {
            return true;
        }
        else
        {
            m_UpdateTime = Time.time;
            // After ToTheEnd the next call skips Update_LL, still runs EndAction and returns
            // false.
            bool bResult = !m_ToTheEnd;
            if (bResult)
            {
                bResult = Update_LL();
            }
            if (!bResult)
            {
                EndAction();
            }
            return bResult;
        }
    }

    // called each fixed frame,  call FixedUpdate_LL
    public bool FixedUpdate()
    {
        // Same once-per-step guard, keyed on the fixed clock.
        if (!m_ToTheEnd && Time.fixedTime == m_FixedUpdateTime)
        {
            return true;
        }
        else
        {
            m_FixedUpdateTime = Time.fixedTime;
            bool bResult = !m_ToTheEnd;
            if (bResult)
            {
                bResult = FixedUpdate_LL();
            }
            if (!bResult)
            {
                EndAction();
            }
            return bResult;
        }
    }
    
    public virtual bool FixedUpdate_LL()
    {
        return true; // action must return false to terminate
    }

    public virtual void OnGUI()
    {

    }

    //possibility to clean up or delete object created on start
    public virtual void EndAction()          
    {
    }

    /// <summary>
    /// Runs cleanup, then detaches from the manager if there is one.
    /// </summary>
    public virtual void Abort() // possibility to clean up or delete object created on start if abortion if called
    {
        m_Aborted = true;
        EndAction();
        if(m_Root != null)
            m_Root.Remove(this);
    }

    public virtual void ToTheEnd()
    {
        m_ToTheEnd = true;
    }
}
