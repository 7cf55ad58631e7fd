/*
 * Keeps the action running until the left mouse button is released, and ignores any release in the
 * first m_WaitMin seconds after StartAction; Update_LL returns true while waiting and false once
 * done.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CardBlitz_Quiz
{
    public class ActionCurtainWaitClick : ActionBase
    {
        public float m_StartTime;
        public float m_WaitMin;

        public ActionCurtainWaitClick(float _WaitMinimum = 0.5f)
        {
            m_WaitMin = _WaitMinimum;
        }

        public override void StartAction()
        {
            m_StartTime = Time.time;
        }

        public override bool Update_LL()
        {
            // A release during the delay is dropped, not remembered for later.
            if (Time.time < m_StartTime + m_WaitMin)
                return true;

            if (Input.GetMouseButtonUp(0))
            {
                return false;
            }
            return true;
        }
    }

}
