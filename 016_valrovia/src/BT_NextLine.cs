/*
 * Clicking this object advances the stroke line, wrapping between zero and one.
 */
using UnityEngine;

public class BT_NextLine : MonoBehaviour {
	void OnMouseDown()
	{
		ScDrawNumber.m_Inst.NextLine();
	}
}
