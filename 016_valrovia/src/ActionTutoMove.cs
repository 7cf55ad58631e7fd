/*
 * Moves a hand object in a straight line between two points as one tutorial step, timing the move
 * from its length. Both target points are shifted by the finger's offset, so the finger rather
 * than the hand's pivot lands on them. The first constructor builds the interpolator at once. The
 * second waits until the action starts, then reads the hand's current position as the start.
 */
using UnityEngine;
using VALROVIA.Core.Math;

#region extraClass
public class ActionTutoMove : ActionTutobase
{
	ActionInterpolateVec3 m_ActIntV;
	Vector3 m_StartPos = Vector3.zero;
	Vector3 m_EndPos = Vector3.zero;
	float m_SpeedFactor = 1f;
	public ActionTutoMove(GameObject _HandAnim, Vector3 _startPos, Vector3 _endPos,float _speedFactor=1f)
		: base(_HandAnim)
	{
		// The finger's local offset, scaled to world size, is subtracted from each target so that
		// the hand's position puts the finger on the target.
		Vector3 PosDecal = m_Finger.transform.localPosition;
		PosDecal.x *= m_Finger.transform.lossyScale.x;
		PosDecal.y *= m_Finger.transform.lossyScale.y;
		PosDecal.z *= m_Finger.transform.lossyScale.z;
		m_StartPos = _startPos- PosDecal;
		m_EndPos = _endPos- PosDecal;
		m_SpeedFactor = _speedFactor;
		ComputeAction();
		StartActionEvent += delegate() {m_ActIntV.StartAction();  m_ActIntV.Update_LL(); };
	}
	public ActionTutoMove(GameObject _HandAnim,  Vector3 _endPos,float _speedFactor=1f)
		: base(_HandAnim)
	{
		Vector3 PosDecal = m_Finger.transform.localPosition;
		PosDecal.x *= m_Finger.transform.lossyScale.x;
		PosDecal.y *= m_Finger.transform.lossyScale.y;
		PosDecal.z *= m_Finger.transform.lossyScale.z;
		m_SpeedFactor = _speedFactor;
		// The start point is read only when the action starts, so the interpolator is built inside
		// this delegate rather than in the constructor.
		StartActionEvent += delegate() {
			m_StartPos = _HandAnim.transform.position; 
			m_EndPos =  _endPos - PosDecal;
			ComputeAction(); 
			m_ActIntV.StartAction();  
		};

	}
	void ComputeAction()
	{
		// Duration is distance over ten times the speed factor: 5 units at factor 1 gives 0.5, and
		// at factor 2 gives 0.25.
		var duree = Vector3.Distance (m_StartPos, m_EndPos) / (10f * m_SpeedFactor);
		m_ActIntV = new ActionInterpolateVec3(Ease.Linear, m_StartPos, m_EndPos , duree );
		m_ActIntV.m_UpdateValue += delegate() { m_Hand.transform.position = m_ActIntV.GetValue(); };
		DoActionEvent += delegate() { return  m_ActIntV.Update_LL(); };
		EndActionEvent += delegate() { m_ActIntV.EndAction(); };
	}
}
#endregion
