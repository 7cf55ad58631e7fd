/*
 * Hooks an ActionInterpolateVec3 into the base class's start, do and end events and writes each
 * interpolated value to the hand's GUIAnchor.
 */
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
	/// <summary>
	/// Moves the tutorial hand's viewport anchor in a straight line.
	/// </summary>
	public class BkActionTutoMoveAnchor : ActionTutobase
	{
		private ActionInterpolateVec3 m_ActIntV;
		private Vector3 m_StartPos = Vector3.zero;
		private Vector3 m_EndPos = Vector3.zero;
		private float m_Duration;

		public BkActionTutoMoveAnchor(GameObject _HandAnim, Vector3 _startPos, Vector3 _endPos, float _duration=1f) : base(_HandAnim)
		{
			m_StartPos = _startPos;
			m_EndPos =  _endPos;
			m_Duration = _duration;
			ComputeAction();

			StartActionEvent += delegate
			{
				m_ActIntV.StartAction();
				m_ActIntV.Update_LL();
			};
		}

		/// <summary>
		/// Builds the interpolation only when the action starts, taking the hand's transform
		/// position at that moment as the start point.
		/// </summary>
		public BkActionTutoMoveAnchor(GameObject _HandAnim, Vector3 _endPos, float _duration = 1f) : base(_HandAnim)
		{
			StartActionEvent += delegate
			{
				m_StartPos = _HandAnim.transform.position;
				m_EndPos = _endPos;
				m_Duration = _duration;
				ComputeAction();
				m_ActIntV.StartAction();
			};
		}

		/// <summary>
		/// Each call adds new handlers to DoActionEvent and EndActionEvent; the do handler keeps
		/// the action running while the interpolation's Update_LL returns true.
		/// </summary>
		private void ComputeAction()
		{
			m_ActIntV = new ActionInterpolateVec3(Ease.Linear, m_StartPos, m_EndPos, m_Duration, null);
			m_ActIntV.m_UpdateValue += delegate
			{
				m_Hand.GetComponent<GUIAnchor>().m_ViewportPosition = m_ActIntV.GetValue();
			};
			DoActionEvent += delegate
			{
				return m_ActIntV.Update_LL();
			};
			EndActionEvent += delegate
			{
				m_ActIntV.EndAction();
			};
		}
	}
}
