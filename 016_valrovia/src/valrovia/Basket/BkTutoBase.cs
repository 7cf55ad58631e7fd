/*
 * Base tutorial hint that shows a hand and plays a gesture action that subclasses build. Start
 * takes the hand from the manager singleton, starts the action manager and registers itself.
 * Update advances the actions and launches a hint once the timer has run out, at least eight
 * seconds have passed since the last reset, and fewer than two clicks have been counted. Once the
 * hint is marked understood, Update returns at once.
 */
using TALRETRA;
using TALRETRA.Utils;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using TalreLin;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.Basket
{
    public class BkTutoBase : MonoBehaviour
    {
        public GameObject m_Hand;
        protected float m_Timer;
        protected float m_TimeStamp;
        /// <summary>
        /// Static, so every tutorial instance shares one click count; at two or more, no instance
        /// launches a hint.
        /// </summary>
        public static int m_NbClic = 0;
        public float m_LastClicTime = 0;
        public bool isLaunched = false;
        protected ActionMgr m_ActMgr = new ActionMgr();   // Action for hand gesture

        public float m_TimeToWait = 10;
        public float m_TimeRepeat = 2;
        /// <summary>
        /// Use the persistent logic
        /// </summary>
        public Logic m_PersitantData = new Logic();

        public class Logic
        {
            public bool m_IsUnderstood = false;
        }
        // Use this for initialization
        void Start()
        {
            m_Hand = BkTutoMgr.Instance.m_Hand;
            m_ActMgr.Start();
            m_TimeStamp = Time.time;
            m_Timer = m_TimeToWait;

            BkTutoMgr.Instance.Register(this);
        }

        // Update is called once per frame
        void Update()
        {
            if (m_PersitantData.m_IsUnderstood == true)
                return;

            m_ActMgr.Update();
            if (m_NbClic < 2)
            {
                // While the hint cannot launch, both clocks keep resetting to now, so the
                // eight-second gap counts only from when it becomes launchable.
                if (!IsLaunchable())
                {
                    ResetLastClicTime();
                }

                float timeSinceLastClic = Time.time - m_LastClicTime;

                // When the hint is launchable from Start, m_LastClicTime is 0, so it fires
                // m_TimeToWait (10) seconds after Start; isLaunched then blocks it until it is
                // cleared.
                if (Time.time - m_TimeStamp > m_Timer && IsLaunchable() && timeSinceLastClic > 8.0f)
                {
                    m_Hand.gameObject.SetActive(true);
                    m_LastClicTime = Time.time;
                    isLaunched = true;
                    m_ActMgr.Add(ComputeAction());
                }
            }

            return;
        }


        public virtual ActionBase ComputeAction()
        {
            return null;
        }

        public virtual bool IsLaunchable()
        {
            if (m_PersitantData.m_IsUnderstood)
                return false;

            return (isLaunched == false);
        }

        /// <summary>
        /// Also switches the timer from the initial wait to the shorter repeat delay.
        /// </summary>
        public void ResetLastClicTime()
        {
            m_LastClicTime = Time.time;
            m_Timer = m_TimeRepeat;
            m_TimeStamp = Time.time;
        }

        public bool GetUnderstood()
        {
            return m_PersitantData.m_IsUnderstood;
        }

        /// <summary>
        /// Once understood, the flag can't be cleared; setting it also hides the hand.
        /// </summary>
        public void SetUnderstood(bool b)
        {
            if (m_PersitantData.m_IsUnderstood)
                return;

            m_PersitantData.m_IsUnderstood = b;
            ResetLastClicTime();
            if (m_PersitantData.m_IsUnderstood)
                m_Hand.gameObject.SetActive(false);
        }
    }
}
