/*
 * Turns its object about z by half turns, each eased with BackInOut over one second, every time
 * StartMovement is called.
 */
namespace TalreLin.School.Activities.MultBox_Sandbox
{
	using UnityEngine;
	using VALROVIA.Core.Math;

	public class MultBoxRotationAnim : MonoBehaviour
	{
		//---------------------------
		private float m_Duration = 1f;
		private float m_Alpha;

		private float m_AlphaStart;
		private float m_AlphaTarget;
		private float m_TimeStart;
		//---------------------------

		// Use this for initialization
		void Start()
		{
			transform.eulerAngles = new Vector3(0, 0, m_Alpha);
		}

		/// <summary>
		/// Each unit of direction adds 180 degrees, and its sign sets the way. A call mid-turn
		/// starts from the current angle: at 90 with direction 1 the target becomes 270.
		/// </summary>
		public void StartMovement(int direction)
		{
			m_AlphaStart = m_Alpha;
			m_AlphaTarget = m_Alpha + direction * 180;
			m_TimeStart = Time.time;
		}

		// Update is called once per frame
		void Update()
		{
			// Runs while the angle differs from the target; after m_Duration seconds m_Alpha is
			// set to the target, which ends the animation.
			if (m_AlphaTarget != m_Alpha)
			{
				if (Time.time - m_TimeStart > m_Duration)
				{
					m_Alpha = m_AlphaTarget;
					return;
				}

				m_Alpha = Interpolation.Interpolate(m_AlphaStart, m_AlphaTarget, Time.time - m_TimeStart, m_Duration, VALROVIA.Core.Math.Ease.BackInOut);
				transform.eulerAngles = new Vector3(0, 0, m_Alpha);
			}
		}
	}
}
