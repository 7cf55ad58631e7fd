using DG.Tweening;
using UnityEngine;

namespace VALROVIA.GeometryBoard
{
    /// <summary>
    /// The square board: pegs for the coordinates -10..10 on both axes (array index = coordinate
    /// + 10), of which a window of coordRange x coordRange pegs from (startCoordX, startCoordY)
    /// fills the board. Pinching or dragging the pivot moves and scales the pegs freely;
    /// AutoAlignBoardPoints then snaps the window back to whole coordinates. In centre map mode
    /// the points snap to the cell centres instead of the pegs.
    /// </summary>
    public class GeometryBoardSquare : GeometryBoardBase
    {
        const int Offset = 10;
        const int CoordCount = 2 * Offset + 1;

        [SerializeField] GeometryBoardCenterPoint centerPointPrefab;
        [SerializeField] GeometryBoardPivot pivotScript;
        /// <summary>Side of the board area, in the pegs' anchored units.</summary>
        [SerializeField] float boardLength = 600f;
        [SerializeField] int minCoordRange = 2;

        public GeometryBoardPivot PivotScirpt { get { return pivotScript; } }
        public GeometryBoardCenterPoint[,] boardCenterPoints { get; private set; }
        public MapMode mapMode { get; private set; }
        public int coordRange { get; private set; }
        public int startCoordX { get; private set; }
        public int startCoordY { get; private set; }

        /// <summary>Anchored position of the first visible peg; the board's lower-left corner when aligned.</summary>
        Vector2 origin;
        bool isScaling;
        float scalingStartDistance, scalingStartSpace;

        Vector2 AlignedOrigin { get { return new Vector2(-boardLength / 2, -boardLength / 2); } }

        public override void InitBoard(int size0, int size1)
        {
            if (BoardPoints == null)
            {
                BoardPoints = new GeometryBoardPoint[CoordCount, CoordCount];
                boardCenterPoints = new GeometryBoardCenterPoint[CoordCount, CoordCount];
                for (int x = 0; x < CoordCount; x++)
                    for (int y = 0; y < CoordCount; y++)
                        BoardPoints[x, y] = CreatePoint(new GeoCoordinate(x - Offset, y - Offset));
                // A centre point sits in the cell above and right of its first corner.
                for (int x = 0; x < CoordCount - 1; x++)
                    for (int y = 0; y < CoordCount - 1; y++)
                    {
                        var center = Instantiate(centerPointPrefab, pointParent, false);
                        center.Init(BoardPoints[x, y], BoardPoints[x + 1, y], "(" + (x - Offset + 0.5f) + "," + (y - Offset + 0.5f) + ")", false);
                        boardCenterPoints[x, y] = center;
                    }
            }
            startCoordX = startCoordY = 0;
            ScaleCoordinateRange(size0, 0f);
        }

        /// <summary>
        /// Shows range x range pegs on the board (clamped to what the coordinates allow).
        /// </summary>
        public void ScaleCoordinateRange(int range, float duration)
        {
            coordRange = Mathf.Clamp(range, minCoordRange, CoordCount);
            SetGridStartCoordinate(startCoordX, startCoordY, duration);
        }

        /// <summary>
        /// Puts the peg (x, y) at the board's lower-left corner, keeping the window inside -10..10.
        /// </summary>
        public void SetGridStartCoordinate(int x, int y, float duration)
        {
            startCoordX = Mathf.Clamp(x, -Offset, Offset + 1 - coordRange);
            startCoordY = Mathf.Clamp(y, -Offset, Offset + 1 - coordRange);
            gridSpace = boardLength / (coordRange - 1);
            origin = AlignedOrigin;
            LayoutPoints(duration);
        }

        public void ChangeMapMode(MapMode mode, float duration)
        {
            mapMode = mode;
            LayoutPoints(duration);
        }

        /// <summary>
        /// Two pointers pinch the board: the peg spacing follows the distance between them, from
        /// the distance at the first call of the gesture.
        /// </summary>
        public void Scaling(Vector2 pos0, Vector2 pos1)
        {
            float distance = Vector2.Distance(pos0, pos1);
            if (!isScaling)
            {
                isScaling = true;
                scalingStartDistance = distance;
                scalingStartSpace = gridSpace;
                return;
            }
            if (scalingStartDistance <= 0) return;
            SetFreeLayout(origin, scalingStartSpace * distance / scalingStartDistance);
        }

        /// <summary>
        /// Moves and spaces the pegs freely (during a gesture); the spacing stays between the
        /// largest and the smallest coordinate range.
        /// </summary>
        public void SetFreeLayout(Vector2 _origin, float space)
        {
            origin = _origin;
            gridSpace = Mathf.Clamp(space, boardLength / (CoordCount - 1), boardLength / (minCoordRange - 1));
            LayoutPoints(0f);
        }

        public Vector2 FreeOrigin { get { return origin; } }

        /// <summary>
        /// Ends a gesture: the nearest whole range and start coordinate are taken and the pegs move
        /// there over the duration.
        /// </summary>
        public void AutoAlignBoardPoints(float duration)
        {
            isScaling = false;
            int shiftX = Mathf.RoundToInt((origin.x - AlignedOrigin.x) / gridSpace);
            int shiftY = Mathf.RoundToInt((origin.y - AlignedOrigin.y) / gridSpace);
            coordRange = Mathf.Clamp(Mathf.RoundToInt(boardLength / gridSpace) + 1, minCoordRange, CoordCount);
            SetGridStartCoordinate(startCoordX - shiftX, startCoordY - shiftY, duration);
        }

        Vector2 PositionOf(int x, int y)
        {
            return origin + new Vector2(x - Offset - startCoordX, y - Offset - startCoordY) * gridSpace;
        }

        bool IsOnBoard(Vector2 pos)
        {
            float half = boardLength / 2 + 0.01f;
            return Mathf.Abs(pos.x) <= half && Mathf.Abs(pos.y) <= half;
        }

        void LayoutPoints(float duration)
        {
            for (int x = 0; x < CoordCount; x++)
                for (int y = 0; y < CoordCount; y++)
                {
                    var pos = PositionOf(x, y);
                    Place(BoardPoints[x, y], pos, IsOnBoard(pos), duration);
                    var center = boardCenterPoints[x, y];
                    if (center == null) continue;
                    var cpos = pos + new Vector2(gridSpace, gridSpace) / 2;
                    Place(center, cpos, mapMode == MapMode.Center && IsOnBoard(pos) && IsOnBoard(PositionOf(x + 1, y + 1)), duration);
                }
        }

        static void Place(GeometryBoardPointBase point, Vector2 pos, bool active, float duration)
        {
            point.gameObject.SetActive(active);
            var rect = point.GetComponent<RectTransform>();
            rect.DOKill();
            if (duration > 0 && active)
                rect.DOAnchorPos(pos, duration);
            else
                rect.anchoredPosition = pos;
        }

        /// <summary>
        /// The active cell centre closest to a transform, in world space.
        /// </summary>
        public GeometryBoardCenterPoint GetClosestCenterPoint(Transform target)
        {
            GeometryBoardCenterPoint closest = null;
            float best = float.MaxValue;
            foreach (var c in boardCenterPoints)
            {
                if (c == null || !c.gameObject.activeSelf) continue;
                float dist = Vector2.Distance(target.position, c.transform.position);
                if (dist < best)
                {
                    best = dist;
                    closest = c;
                }
            }
            return closest;
        }
    }
}
