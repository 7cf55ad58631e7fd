/*
 * Integer rectangle whose Contains includes x and y but excludes x+w and y+h.
 */
using UnityEngine;

public class Rect2i
{
	public int x;
	public int y;
	public int w;
	public int h;

	public Rect2i()
	{
	}

	public Rect2i(int _x, int _y, int _w, int _h)
	{
		x = _x; y=_y; w=_w; h=_h;
	}

	public bool Contains(P2i P)
	{
		return (P.x >= x && P.x < x + w) && (P.y >= y && P.y < y + h);
	}
}
