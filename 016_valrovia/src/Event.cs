/*
 * Gives each common UnityEvent argument type a concrete [Serializable] class so it can be used as
 * a field. Also defines a button that raises parameterless UnityEvents on touch down, up and over,
 * and raises m_EvtClicked on a release.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
 
[Serializable]
public class EventVoid: UnityEvent {}
[Serializable]
public class Eventbool:UnityEvent<bool>{}
[Serializable]
public class EventInt:UnityEvent<int>{}
[Serializable]
public class EventString:UnityEvent<string>{}
[Serializable]
public class EventFloat:UnityEvent<float>{}
[Serializable]
public class EventColor:UnityEvent<Color>{}
[Serializable]
public class EventGO:UnityEvent<GameObject>{}
[Serializable]
public class EventCpt : UnityEvent<Component> { }
[Serializable]
public class EventV3 : UnityEvent<Vector3> { }

    public class BT_Event : Touchable
    {
		
		public UnityEvent	m_EvtDown;
		public UnityEvent 	m_EvtUp;
		public UnityEvent 	m_Evt;
        public UnityEvent m_EvtClicked;

        public override void OnTouchDown()
        {
            base.OnTouchDown();
            if (m_EvtDown != null)
                m_EvtDown.Invoke();
        }

        public override void OnTouchUp()
        {
            base.OnTouchUp();
            if (m_EvtUp != null)
                m_EvtUp.Invoke();

            // A release counts as a click only when the touch was not dragged, so dragging off the
            // button fires m_EvtUp but not m_EvtClicked.
            if (!m_Draged)
                if ( m_EvtClicked != null)
                m_EvtClicked.Invoke();
        }


        public override void OnTouchOver()
        {
            base.OnTouchOver();
            if (m_Evt != null)
                m_Evt.Invoke();
        }
    }
