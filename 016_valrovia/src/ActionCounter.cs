/*
 * A one-shot action that changes a shared counter object on its first update. The bool constructor
 * adds or subtracts one, and the int constructor overwrites the counter with a fixed value.
 */
using UnityEngine;

public class ActionCounter : ActionBase
{
    public int m_ValueToSet;

    public Counter m_Counter = null;

    public bool m_DoRelative = true;

    public bool m_DoIncrease = true;



    public ActionCounter(bool _DoIncrease, Counter _Counter):
    base()
    {
        m_DoRelative = true;
        m_DoIncrease = _DoIncrease;
        m_Counter = _Counter;
    }
        
    public ActionCounter(int _ValueToSet, Counter _Counter):
    base()
    {
        m_DoRelative = false;
        m_ValueToSet = _ValueToSet;
        m_Counter = _Counter;
    }

    public override bool Update_LL()
    {
        if(m_DoRelative)
        {
            if(m_DoIncrease)
            {
                ++ m_Counter.m_Value;
            }
            else
            {
                -- m_Counter.m_Value;
            }
        }
        else
        {
            m_Counter.m_Value = m_ValueToSet;
        }

        // Returning false ends the action after this single update, and ActionBase.Update then
        // calls EndAction.
        return false;
    }
    
    public class Counter
    {
        public int m_Value;
    }   
}
