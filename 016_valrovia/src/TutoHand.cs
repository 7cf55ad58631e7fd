/*
 * Reads and drives the tutorial hand's state through the name of the current state on Animator
 * layer 0. "Disparition" counts as not visible while it plays.
 */
using UnityEngine;

public class TutoHand : MonoBehaviour {

	public Animator m_Anim;
	public bool IsVisible()
	{
		bool res = true;
		if (m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Invisible")  || m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Disparition") ) 
		{
			res = false;
		}
		return res;
	}
	public bool IsDown()
	{
		bool res = false;
		if ( m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Down")  || m_Anim.GetCurrentAnimatorStateInfo(0).IsName("TouchDown") ) 
		{
			res = true;
		}
		return res;
	}
	public bool IsUp()
	{
		bool res = false;
		if ( m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Up")  || m_Anim.GetCurrentAnimatorStateInfo(0).IsName("TouchUp") ) 
		{
			res = true;
		}
		return res;
	}
	public void SetInvisible()
	{
		// The trigger fires only when the hand is neither invisible nor already disappearing, so
		// repeated calls queue no extra transition.
		if( !m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Invisible")  && 
			!m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Disparition") )
		{
			m_Anim.SetTrigger("Disparition");
		}
	}
}
