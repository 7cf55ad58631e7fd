/*
 * Extension that maps a link side to its opposite. Left and Right swap, and each top side becomes
 * the bottom side on the same half, and the reverse. Any value not listed maps to Left.
 */
using UnityEngine;

namespace VALROVIA.WordProblem
{
    public static class WordProblemTools
    {
        public static LinkTileSide Invert(this LinkTileSide side)
        {

            switch (side)
            {
                case LinkTileSide.Left: return LinkTileSide.Right;
                case LinkTileSide.Right: return LinkTileSide.Left;
                case LinkTileSide.TopLeft: return LinkTileSide.BottomLeft;
                case LinkTileSide.TopRight: return LinkTileSide.BottomRight;
                case LinkTileSide.BottomLeft: return LinkTileSide.TopLeft;
                case LinkTileSide.BottomRight: return LinkTileSide.TopRight;
                default: return LinkTileSide.Left;
            }

        }
    }
}
