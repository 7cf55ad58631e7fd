/*
 * Holds a GameObject away at local z 100 for a set time, then restores its original z and ends.
 * The move happens in the constructor, so it applies from construction rather than from
 * StartAction. A destroyed object ends the action at once.
 */
using UnityEngine;


namespace VALROVIA.Basket
{
	public class DesactivateThenActivate : ActionBase
	{
		GameObject m_GO;
		float m_StartTime;
		float m_TimeLength;

		float	m_z;

		public		DesactivateThenActivate( GameObject GO, float _TimeLength )
		{
			m_GO = GO;
			m_z = m_GO.transform.localPosition.z;
			m_TimeLength = _TimeLength;
			Vector3		Pos = m_GO.transform.localPosition;
			Pos.z = 100;
			m_GO.transform.localPosition = Pos;
		}

		public override void StartAction()
		{
			base.StartAction();
			m_StartTime = Time.time;
		}

		public override bool Update_LL()
		{
			
			if (m_GO == null)
				return (false);
			Vector3 Pos = m_GO.transform.localPosition;
			if (Time.time - m_StartTime > m_TimeLength)
			{
				Pos.z = m_z;
				m_GO.transform.localPosition = Pos;
				return (false);
			}
			Pos.z = 100;
			m_GO.transform.localPosition = Pos;
			return (true);
		}
	}
}
