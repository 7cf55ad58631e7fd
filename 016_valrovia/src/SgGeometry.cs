using UnityEngine;

public class SgGeometry
{
	/// <summary>
	/// These helpers move a point along line P1-P2 onto x = 0, x = W-1, y = 0 or y = H-1, rounding
	/// the other coordinate. P1 (-2,0) and P2 (2,4) gives (0,2).
	/// </summary>
	static P2i To0onX (P2i P1, P2i P2)
	{
		return new P2i (0, P1.y + Mathf.RoundToInt ((P2.y - P1.y) * (0 - P1.x) / ((float)(P2.x - P1.x))));
	}
	static P2i ToWonX (P2i P1, P2i P2, int W)
	{
		return new P2i (W - 1, P1.y + Mathf.RoundToInt ((P2.y - P1.y) * (W - 1 - P1.x) / ((float)(P2.x - P1.x))));
	}

	static P2i To0onY (P2i P1, P2i P2)
	{
		return new P2i (P1.x + Mathf.RoundToInt ((P2.x - P1.x) * (0 - P1.y) / ((float)(P2.y - P1.y))), 0);
	}

	static P2i ToHonY (P2i P1, P2i P2, int H)
	{
		return new P2i (P1.x + Mathf.RoundToInt ((P2.x - P1.x) * (H - 1 - P1.y) / ((float)(P2.y - P1.y))), H - 1);
	}

	// renvoi false si rempli vide
	public static bool ConstrainSegmentByRect (ref P2i P1, ref P2i P2, Rect2i R)
	{ // horizontal ou vertical : 2 cas a verifier
		if (P2.x == P1.x) {			// cas Vertical
			if (P1.x < 0 || P1.x >= R.w) // Pnt en dehors a gauche ou a droite ==> PnT vide
				return false;
		} else if (P2.x > P1.x) {
			if (P2.x < 0 || P1.x >= R.w) {
				return false;
			}
			if (P1.x < 0) {	// P1 a gauche on le remonte
				P1 = To0onX (P1, P2);
			}
			if (P2.x >= R.w) {	// P2 a droite on le redescend
				P2 = ToWonX (P1, P2, R.w);
			}
		} else {
			if (P1.x < 0 || P2.x >= R.w)
				return false;
			if (P2.x < 0) {
				P2 = To0onX (P1, P2);
			}
			if (P1.x >= R.w) {
				P1 = ToWonX (P1, P2, R.w);
			}
		}
		// meme chose pour l'horizontal
		if (P2.y == P1.y) {
			if (P1.y < 0 || P1.y >= R.h)
				return false; 
		} else if (P2.y > P1.y) {
			if (P2.y < 0 || P1.y >= R.h) {
				return false;
			}
			if (P1.y < 0) {
				P1 = To0onY (P1, P2);
			}
			if (P2.y >= R.h) {
				P2 = ToHonY (P1, P2, R.h);
			}
		} else {
			if (P1.y < 0 || P2.y >= R.h)
				return false;
			if (P2.y < 0) {
				P2 = To0onY (P1, P2);
			}
			if (P1.y >= R.h) {
				P1 = ToHonY (P1, P2, R.h);
			}
		}
		return true;
	}

}
