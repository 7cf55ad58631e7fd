/*
 * Clicking this object saves the current strokes through the scene's letter drawer.
 */
using UnityEngine;

public class BT_SaveLines : MonoBehaviour {
	void OnMouseDown()
	{
		ScDrawNumber.m_Inst.SaveLines();
	}
}
