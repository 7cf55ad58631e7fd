/*
 * Holds the selected symmetry type in a static field and provides the pixel maps used by both
 * pens: mirrors across the canvas, rotation about its centre, and the tile step and start point
 * for the 4x4 tiling.
 */
using UnityEngine;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
    public class SymmetryType : MonoBehaviour        {
		public enum Type {
			Nothing = 0
			, Center, Vertical, Horizontal, BothVH
			, Rotation6, Rotation12
			, SquarePaving
		}

		public static Type m_CurrentType;

		// Use this for initialization
		void Start()
		{
			m_CurrentType = Type.Nothing;
		}

		public void SetCurrentType(int i)
		{
			// The int is cast without a range check, so buttons must pass 0 to 7.
			m_CurrentType = (Type)i;
		}

		public static int InvertX(int x, SgSignal<Color> _Image)
		{
			// Mirrors across the vertical axis: with width 512, 0 maps to 511 and 100 maps to 411.
			return _Image.GetWidth() - 1 - x;
		}

		public static int InvertY(int y, SgSignal<Color> _Image)
		{
			return _Image.GetHeight() - 1 - y;
		}

		/// <summary>
		/// Rotates about (width/2, height/2) with x' = cos·x + sin·y and y' = -sin·x + cos·y. With
		/// a 512 canvas and alpha π/2, the point (356,256) maps to (256,156). The result is rounded
		/// and not clamped.
		/// </summary>
		public static P2i Rotate(P2i Src, float alpha, SgSignal<Color> _Signal)
		{
			float cosi = Mathf.Cos(alpha);
			float sinu = Mathf.Sin(alpha);
			P2i Dst = new P2i();
			int xSrc = Src.x - _Signal.GetWidth() / 2;
			int ySrc = Src.y - _Signal.GetHeight() / 2;
			Dst.x = Mathf.RoundToInt(cosi * xSrc + sinu * ySrc) + _Signal.GetWidth() / 2;
			Dst.y = Mathf.RoundToInt(-sinu * xSrc + cosi * ySrc) + _Signal.GetHeight() / 2;
			return Dst;
		}

		public static P2i GetPavageVector(SgSignal<Color> _Signal, int _NbSquare)
		{
			// Integer division: a width of 510 split into 4 gives a step of 127.
			P2i pnt = new P2i(_Signal.GetWidth()/ _NbSquare, _Signal.GetHeight() / _NbSquare);
			return pnt;
		}

		public static P2i GetPavageStartFromPnt(P2i PSrc, SgSignal<Color> _Signal, int _NbSquare)
		{
			P2i V = GetPavageVector(_Signal, _NbSquare);
			// C# % keeps the sign of the dividend, so a negative coordinate gives a negative
			// start.
			return new P2i(PSrc.x % V.x, PSrc.y % V.y);
		}
	}
}
