/*
 * Holds where a link attaches to a value tile: the tile, which side, which fractional part, and
 * the x where the link starts, derived in ApplySizes. Refresh clears it back to defaults so one
 * instance can be reused. distObject pairs a distance with a side and part.
 */
namespace VALROVIA.WordProblem
{
    public class LinkTarget
    {
        public ValueTileBase tile;
        public LinkTileSide linkSide;
        public int part;
        public float sizeX;

        public float startPointX { get; private set; }
        public int LinkStartIndex;
        public int LinkEndIndex;

        public AlignTileMode alignMode;

        public bool canApplyValue = false;

        public void ApplySizes(ValueTileBase _tile, LinkTileSide _side, int _part = 0)
        {
            tile = _tile;
            linkSide = _side;
            part = _part;

            // Offset of the chosen part from the tile edge. For example, FractionSize 20 and part
            // 2 give 40.
            float partOffset = tile.FractionSize * part;

            switch (linkSide)
            {
                // A Right link starts at the tile's left edge, and a Left link at its right edge.
                // The corner sides step inward from the matching edge by partOffset. With
                // LeftPoint.x 10 and the example offset, TopLeft gives 50.
                case LinkTileSide.Right:
                    startPointX = tile.LeftPoint.x;
                    break;
                case LinkTileSide.Left:
                    startPointX = tile.RightPoint.x;
                    break;
                case LinkTileSide.TopLeft:
                case LinkTileSide.BottomLeft:
                    startPointX = tile.LeftPoint.x + partOffset;
                    break;
                case LinkTileSide.TopRight:
                case LinkTileSide.BottomRight:
                    startPointX = tile.RightPoint.x - partOffset;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets tile, part, indices, start point, the apply flag and the align mode. linkSide and
        /// sizeX keep their values.
        /// </summary>
        public void Refresh()
        {
            tile = null;
            part = 0;

            startPointX = 0;
            LinkStartIndex = LinkEndIndex = 0;

            canApplyValue = false;

            alignMode = AlignTileMode.Tile;
        }
    }

    /// <summary>
    /// Candidate link position: the distance, side and part it was measured for. part defaults to
    /// 0.
    /// </summary>
    public class distObject
    {
        public float distance;
        public LinkTileSide linkSide;
        public int part;

        public distObject(float _dist, LinkTileSide _side, int _part =0)
        {
            this.distance = _dist;
            this.linkSide = _side;
            this.part = _part;
        }
    }
}
