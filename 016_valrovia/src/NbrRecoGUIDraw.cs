/*
 * Static OnGUI helpers that draw points, rectangles, lines and circles by stretching one white
 * texture tinted through GUI.color, restoring the previous colour after each draw. The texture is
 * loaded from Resources on first use.
 */
using UnityEngine;

public static class NbrRecoGUIDraw
{
	private static Texture2D m_TexWhite;
	private static void InitTex()
	{
		m_TexWhite = (Texture2D)Resources.Load("Tex/Simple/White64");
	}

	public static void DrawPnt(Vector2 _Where, float _Width, Color _col)
	{
		if (m_TexWhite == null) {
			InitTex();
		}
		Rect rect = new Rect(_Where.x - _Width / 2f, _Where.y - _Width / 2f, _Width, _Width);
		Color c = GUI.color;
		GUI.color = _col;
		GUI.DrawTexture(rect, m_TexWhite);
		GUI.color = c;
	}

	public static void DrawRect(Rect _R, Color _col)
	{
		if (m_TexWhite == null) {
			InitTex();
		}
		Color c = GUI.color;
		GUI.color = _col;
		GUI.DrawTexture(_R, m_TexWhite);
		GUI.color = c;
	}
	public static void DrawLine(Vector2 _P1, Vector2 _P2, float _Width, Color _col)
	{
		if (m_TexWhite == null) {
			InitTex();
		}
		float Length = Vector2.Distance(_P1, _P2);
		float Ang = Mathf.Atan2(_P2.y - _P1.y, _P2.x - _P1.x) * Mathf.Rad2Deg;
		// The rect starts half a width before _P1 and runs Length + _Width along x, giving each
		// end a half-width cap. RotateAroundPivot turns it toward _P2 and is then reversed.
		Rect rect = new Rect(_P1.x - _Width / 2, _P1.y - _Width / 2, Length + _Width, _Width);
		GUIUtility.RotateAroundPivot(Ang, _P1);
		Color c = GUI.color;
		GUI.color = _col;
		GUI.DrawTexture(rect, m_TexWhite);
		GUIUtility.RotateAroundPivot(-Ang, _P1);
		GUI.color = c;
	}

	public static void DrawCircle(Vector2 _Center, float _Radius, float _Width, Color _Color)
	{
		// Uses one segment per unit of radius, rounded up: radius 10 gives 10 segments, and the
		// final step at 2π closes the ring.
		int NbS = Mathf.CeilToInt(_Radius);

		Vector2 Last = new Vector2();
		Vector2 Current = new Vector2();

		for (int i = 0; i < NbS + 1; i++) {
			float x = Mathf.Cos(i * Mathf.PI * 2 / NbS);
			float y = Mathf.Sin(i * Mathf.PI * 2 / NbS);
			Current.x = _Center.x + x * _Radius;
			Current.y = _Center.y + y * _Radius;
			if (i > 0) {
				DrawLine(Last, Current, _Width, _Color);
			}
			Last = Current;
		}
	}
}
