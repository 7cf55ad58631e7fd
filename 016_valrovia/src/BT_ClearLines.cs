/*
 * Clicking this object clears all drawn strokes and resets the line index.
 */
using UnityEngine;

public class BT_ClearLines : MonoBehaviour {
	void OnMouseDown()
	{
		ScDrawNumber.m_Inst.ClearLines();
	}
}
