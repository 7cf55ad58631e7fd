/*
 * Clicking this object switches the drawing scene from editing to the play tutorial.
 */
using UnityEngine;

public class BT_Play : MonoBehaviour {
	void OnMouseDown()
	{
		ScDrawNumber.m_Inst.StartPlay();
	}
}
