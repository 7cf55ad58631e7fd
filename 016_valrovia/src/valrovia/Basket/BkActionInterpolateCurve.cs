/*
 * Drives a float from a start value to an end value along an AnimationCurve over a set duration.
 * Each update computes start + curve(elapsed/duration) × (end − start) and raises m_UpdateValue;
 * for example, start 2, end 10 and a curve value of 0.5 give 6. On completion EndAction sets the
 * end value and raises the event once more.
 */
using UnityEngine;


namespace VALROVIA.Basket
{
	public class BkActionInterpolateCurve : ActionBase
	{
		float	m_Result;

		float	m_Duration;
		float	m_StartTime;
		float	m_StartValue;
		float	m_EndValue;
		AnimationCurve	m_Curve;

		public	delegate	void		Fct();
		public	event		Fct		m_UpdateValue;
		public	event		Fct		m_StartAction;

		public BkActionInterpolateCurve( AnimationCurve _Curve, float _startV, float _endV, float _duration, Fct _func = null )
		{
			m_StartValue = _startV;
			m_EndValue = _endV;
			m_Duration = _duration;
			m_Curve = _Curve;
			m_UpdateValue = _func;
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			if (m_StartAction != null)
				m_StartAction();
		}
		public		float	GetProgression()
		{
			return (Mathf.Clamp01((Time.time - m_StartTime) / m_Duration));
		}

		public override bool Update_LL( )
		{
			float	elapsed = Time.time - m_StartTime;
			if (elapsed >= m_Duration)
			{
				EndAction();
				return (false);
			}
			m_Result = m_StartValue + m_Curve.Evaluate( elapsed / m_Duration ) * (m_EndValue - m_StartValue);
			if (m_UpdateValue != null)
				m_UpdateValue();
			return (true);
		}

		public		float	GetValue()
		{
			return (m_Result);
		}

		/// <summary>
		/// Abort jumps straight to the end value without raising m_UpdateValue.
		/// </summary>
		public override void	Abort()
		{
			m_Result = m_EndValue;
			base.Abort();
		}

		public override void EndAction()
		{
			m_Result = m_EndValue;
			if (m_UpdateValue != null)
				m_UpdateValue();
		}
	}
}
