/*
 * A touch button that hands the integer m_Value to listeners on touch down, touch up and touch
 * over. Each event goes out through a plain C# delegate and through a serialized EventInt. The
 * base Touchable handler always runs first, and each listener is called only when it is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

    public class BT_EventInt : Touchable
    {
        public Action<int> m_EvtDown;
        public Action<int> m_EvtUp;
        public Action<int> m_Evt;
        public EventInt m_EvtIntDown;
        public EventInt m_EvtIntUp;
        public EventInt m_EvtInt;

        /// <summary>
        /// Every listener receives this value unchanged, so handlers shared by several buttons can
        /// tell them apart by it.
        /// </summary>
        public int m_Value;


        public override void OnTouchDown()
        {
            base.OnTouchDown();
            if (m_EvtDown != null)
                m_EvtDown(m_Value);
            if (m_EvtIntDown != null)
                m_EvtIntDown.Invoke(m_Value);

        }

        public override void OnTouchUp()
        {
            base.OnTouchUp();
            if (m_EvtUp != null)
                m_EvtUp(m_Value);
            if (m_EvtIntUp != null)
                m_EvtIntUp.Invoke(m_Value);
        }

        public override void OnTouchOver()
        {
            base.OnTouchOver();
            if (m_Evt != null)
                m_Evt(m_Value);

            if (m_EvtInt != null)
                m_EvtInt.Invoke(m_Value);
        }
    }
