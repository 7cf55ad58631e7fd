/*
 * Action that shows a button after a minimum delay, then finishes on the next touch release,
 * hiding the button again.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.SoundBlitz_Quiz.WaitNext
{

    public class ActionWaitNext : ActionBase
    {
        private MultiTouchMgr m_TouchMgr;
        private GameObject m_Button;
        private float m_DelayMin;
        private float m_StartTime;
        private bool m_IsVisible;
        public ActionWaitNext(GameObject _Button, float _DelayMin, MultiTouchMgr _TouchMgr)
        {
            m_TouchMgr = _TouchMgr;
            m_Button = _Button;
            m_DelayMin = _DelayMin;
        }
        override public void StartAction()
        {
            m_StartTime = Time.time;
            m_IsVisible = false;
        }
        override public bool Update_LL()
        {
            // Touches before the delay has passed are ignored.
            if (Time.time > m_StartTime + m_DelayMin)
            {
                if (!m_IsVisible)
                {
                    m_Button.SetActive(true);
                    m_IsVisible = true;
                }
                // Returning false ends the action once a release is seen, and true keeps it
                // waiting.
                if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp)
                {
                    m_Button.SetActive(false);
                    return false;
                }
            }
            return true;
        }

    }
}
