/*
 * Drives a lamp whose lit visual follows m_IsOn. Switch flips the state unless switching is
 * blocked or the pipe box is filling, and HideSwitch blocks further switching and shows the
 * hidden-switch visual.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Centinette
{
	public class Ampoule : MonoBehaviour 
	{
		[SerializeField] private GameObject m_AmpouleON;
		[SerializeField] private GameObject m_AmpouleHideSwitch;
		public bool m_IsOn;
		private bool m_SwitchIsBlocked = false;
		public Eventbool m_EvtSwitch;
		[Serializable]
		public class Eventbool : UnityEngine.Events.UnityEvent<bool>{}
		public PipeBox100 m_PipeBox;

		void Start () 
		{
			
		}

		public void Switch()
		{
			if (m_SwitchIsBlocked)return;
			if (!m_PipeBox.IsFilling)
				SetOn(!m_IsOn);
		}

		public void SetOn(bool _value)
		{
			m_IsOn = _value;
			m_AmpouleON.gameObject.SetActive(_value);
			// Listeners get the state on every SetOn call, even when it did not change.
			if (m_EvtSwitch != null)m_EvtSwitch.Invoke(m_IsOn);
		}

		public void HideSwitch()
		{
			m_SwitchIsBlocked = true;
			m_AmpouleHideSwitch.gameObject.SetActive(true);
			m_AmpouleON.gameObject.SetActive(false);
		}
	}
}
