/*
 * Draws a thin stroke as a capsule from the previous point to the current one, then draws the same
 * segment for each symmetric copy. Both endpoints are mapped through the same mirror, rotation or
 * tiling, which keeps the copies continuous as the pointer moves.
 */
using UnityEngine;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
	public class SymmetryDrawSmallPen
	{
		/// <summary>
		/// Capsule width used when no width is passed.
		/// </summary>
		static float DefaultPenWidth = 2.1f;

		public static void DrawPnt(P2i PntPrev, P2i Pnt, SgSignal<Color> _Image, Color _c, SymmetryType.Type _SymType)
		{
			DrawPnt(PntPrev,Pnt,DefaultPenWidth,_Image,_c,_SymType);
		}


		public static void DrawPnt(P2i PntPrev, P2i Pnt, float penWidth, SgSignal<Color> _Image, Color _c, SymmetryType.Type _SymType)
		{
			_Image.SetCapsule(PntPrev, Pnt, penWidth, _c);
			// Both endpoints are mirrored so that each copy is a full segment, not a dot.
			int InvX = SymmetryType.InvertX(Pnt.x, _Image);
			int InvY = SymmetryType.InvertY(Pnt.y, _Image);
			int InvXPrev = SymmetryType.InvertX(PntPrev.x, _Image);
			int InvYPrev = SymmetryType.InvertY(PntPrev.y, _Image);

			if (_SymType == SymmetryType.Type.Center || _SymType == SymmetryType.Type.BothVH)
			{
				P2i P0 = new P2i(InvXPrev, InvYPrev);
				P2i P1 = new P2i(InvX, InvY);
				_Image.SetCapsule(P0, P1, penWidth, _c);
			}

			if (_SymType == SymmetryType.Type.Horizontal || _SymType == SymmetryType.Type.BothVH)
			{
				P2i P0 = new P2i(InvXPrev, PntPrev.y);
				P2i P1 = new P2i(InvX, Pnt.y);
				_Image.SetCapsule(P0, P1, penWidth, _c);
			}

			if (_SymType == SymmetryType.Type.Vertical || _SymType == SymmetryType.Type.BothVH)
			{
				P2i P0 = new P2i(PntPrev.x, InvYPrev);
				P2i P1 = new P2i(Pnt.x, InvY);
				_Image.SetCapsule(P0, P1, penWidth, _c);
			}
			if (_SymType == SymmetryType.Type.Rotation6 || _SymType == SymmetryType.Type.Rotation12)
			{
				int nbRot = 6;
				if (_SymType == SymmetryType.Type.Rotation12)
					nbRot = 12;
				// For i=0 the rotation is zero, so one capsule redraws the original segment.
				for (int i = 0; i < nbRot; i++)
				{
					float alpha = (i * Mathf.PI * 2) / nbRot;
					P2i P0 = SymmetryType.Rotate(PntPrev, alpha, _Image);
					P2i P1 = SymmetryType.Rotate(Pnt, alpha, _Image);
							
					_Image.SetCapsule(P0, P1, penWidth, _c);
				}
			}
																						   
			if (_SymType == SymmetryType.Type.SquarePaving)
			{
				// Tiles are placed from the current point reduced into the first tile. PD is the
				// offset back to the previous point, and each copy runs from its start plus PD to
				// its start. With 512 pixels, a current point (300,50) and a previous point
				// (296,48), the starts are (44+128i, 50+128j) and each copy's segment begins 4
				// left and 2 down.
				P2i P = SymmetryType.GetPavageStartFromPnt(Pnt,_Image,4);
				P2i PD = PntPrev - Pnt;
				P2i V = SymmetryType.GetPavageVector(_Image, 4);
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++)
					{
						P2i P0 = new P2i(P.x + i*V.x, P.y + j*V.y);
						P2i P1 = P0 + PD;
						_Image.SetCapsule(P1, P0, penWidth, _c);
					}
			}
		}
	}
}
