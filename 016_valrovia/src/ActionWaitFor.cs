/*
 * Action that stays active until game time passes an absolute moment rather than a duration
 * measured from its start, so StartAction has nothing to record.
 */
using UnityEngine;

public class ActionWaitFor : ActionBase {
    public float m_WaitFor;

    public ActionWaitFor() { }
    public ActionWaitFor(float _WaitForTime) { m_WaitFor = _WaitForTime; }

    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    public override void StartAction() {
    }

    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    public override bool Update_LL() {
        // Compared directly with Time.time: a value of 12 waits until 12 seconds of game time have
        // passed.
        if (Time.time > m_WaitFor)
            return false;

        return true;
    }

    //-----------------------------------------------------------------------
    //-----------------------------------------------------------------------
    public override void ToTheEnd() {
        // With zero, any update after game time has begun returns false.
        m_WaitFor = 0f;
    }
}
