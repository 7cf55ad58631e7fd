/*
 * Stamps square blocks of pen size onto the canvas at a point and at its symmetric copies. The
 * copies depend on the symmetry type: a centre mirror, a horizontal mirror, a vertical mirror or
 * all three; 6 or 12 rotations about the canvas centre; or a 4x4 repeat of the point across tiles.
 * Each block is snapped to a grid of the pen size.
 */
using UnityEngine;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
    public class SymmetryDrawLargePen
    {
        public static void DrawPnt(P2i Pnt, int PenWidth, SgSignal<Color> _Image, Color _c, SymmetryType.Type _SymType)
        {
            // The original point is always stamped first, whatever the symmetry type.
            DrawOnePnt(Pnt, PenWidth, _Image, _c);
            int InvX = SymmetryType.InvertX(Pnt.x, _Image);
            int InvY = SymmetryType.InvertY(Pnt.y, _Image);

            // BothVH goes through this branch and the two below, giving four blocks in total.
            if (_SymType == SymmetryType.Type.Center || _SymType == SymmetryType.Type.BothVH)
            {
                DrawOnePnt(new P2i(InvX, InvY), PenWidth, _Image, _c);
            }

            if (_SymType == SymmetryType.Type.Horizontal || _SymType == SymmetryType.Type.BothVH)
            {
                DrawOnePnt(new P2i(InvX, Pnt.y), PenWidth, _Image, _c);
            }

            if (_SymType == SymmetryType.Type.Vertical || _SymType == SymmetryType.Type.BothVH)
            {
                DrawOnePnt(new P2i(Pnt.x, InvY), PenWidth, _Image, _c);
            }

            if (_SymType == SymmetryType.Type.Rotation6 || _SymType == SymmetryType.Type.Rotation12)
            {
                int nbRot = 6;
                if (_SymType == SymmetryType.Type.Rotation12)
                    nbRot = 12;
                // The loop starts at i=0, an angle of zero, so one of the rotated blocks lands on
                // the original.
                for (int i = 0; i < nbRot; i++)
                {
                    float alpha = (i * Mathf.PI * 2) / nbRot;
                    P2i P = SymmetryType.Rotate(Pnt, alpha, _Image);
                    DrawOnePnt(P, PenWidth, _Image, _c);
                }
            }

            if (_SymType == SymmetryType.Type.SquarePaving)
            {
                // Reduces the point into the first tile, then stamps one copy per tile, 16 in all.
                // With 512 pixels, the tile step is 128, and x=300 becomes 44, 172, 300 and 428.
                P2i P = SymmetryType.GetPavageStartFromPnt(Pnt, _Image, 4);
                P2i V = SymmetryType.GetPavageVector(_Image, 4);
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++)
                    {
                        DrawOnePnt(new P2i(P.x + i * V.x, P.y + j * V.y), PenWidth, _Image, _c);
                    }
            }

        }

        private static void DrawOnePnt(P2i Pnt, int PenWidth, SgSignal<Color> _Image, Color _c)
        {
            Rect r = new Rect();
            // Integer division snaps to the pen grid: x=70 with width 32 gives 64, so the block
            // covers 64 to 95. Negative x truncates toward zero, so -5 gives 0.
            r.x = (Pnt.x / PenWidth) * PenWidth;
            r.y = (Pnt.y / PenWidth) * PenWidth;
            r.width = r.height = PenWidth;

            _Image.SetRect(r, _c);
        }
    }
}
