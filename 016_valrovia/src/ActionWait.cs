/*
 * Action that stays active for a set number of seconds after it starts, measured with
 * Time.fixedTime.
 */
using UnityEngine;

public class ActionWait : ActionBase
{
    public float m_StartTime;
    public float m_WaitLength;

    public ActionWait() { }
    public ActionWait(float _Length) { m_WaitLength = _Length; }

    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    public override void StartAction()
    {
        m_StartTime = Time.fixedTime;
    }

    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    public override bool Update_LL()
    {
        // Finishes only once strictly more than the wait length has passed since StartAction; a
        // zero length still lasts until fixedTime advances.
        if (Time.fixedTime > m_StartTime + m_WaitLength)
            return false;

        return true;
    }

    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    public override void ToTheEnd()
    {
        // With a zero length, the next update finishes as soon as fixedTime has moved past the
        // start.
        m_WaitLength = 0f;
    }
}
