/*
 * Divides a RectTransform into a columns-by-rows grid. It converts between cell coordinates and
 * local or world positions, and it snaps each child to the cell under its current local position
 * by stretching the child's anchors over that cell. Cell (0,0) sits at the rect's minimum corner,
 * so y grows upward. The UI layout system drives the snapping through SetLayoutHorizontal; Refresh
 * forces it at once, and OnValidate queues it when autoUpdate is set.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.AlgoBot_Sandbox
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public class CanvasBoard : MonoBehaviour, ILayoutGroup, ILayoutSelfController
    {
        [Range(1, 100)]
        [SerializeField]
        private int columns = 1;
        
        [Range(1, 100)]
        [SerializeField]
        private int rows = 1;

        [Header("Debug")]
        [SerializeField]
        private bool autoUpdate;
        
        [SerializeField]
        private bool drawGizmos;

        public RectTransform Transform => transform as RectTransform;
        /// <summary>
        /// Example: a rect 400 wide with 4 columns gives cells 100 wide.
        /// </summary>
        public Vector2 CellSize => new Vector2(Transform.rect.width / columns, Transform.rect.height / rows);
        public Vector2Int Size
        {
            get => new Vector2Int(columns, rows);
            // The setter does not enforce the 1 to 100 Range, which only limits the inspector; a
            // zero component makes the float divisions in CellSize and GetCellPercentage yield
            // infinity.
            set
            {
                columns = value.x;
                rows =  value.y;
            }
        }
        
        private static readonly Vector2 zero = Vector2.zero;

        /// <summary>
        /// Returns the cell centre: rect x -200, width 400, 4 columns gives cells 100 wide, a first
        /// centre at -150, and column 2 at -150 + 200 = 50. Coordinates outside the board are not
        /// clamped and extrapolate past the rect.
        /// </summary>
        private static Vector2 GetLocalPositionFromCoordinates(Rect rect, Vector2Int boardSize, Vector2Int coordinates)
        {
            var cellSize = new Vector2(rect.width / boardSize.x, rect.height / boardSize.y);
                
            var halfCellSize = cellSize * 0.5f;
            var firstOffset = new Vector2(rect.x + halfCellSize.x, rect.y + halfCellSize.y);

            return new Vector2(
                firstOffset.x + coordinates.x * cellSize.x,
                firstOffset.y + coordinates.y * cellSize.y);
        }
        
        /// <summary>
        /// Floors the fraction of the rect covered and clamps into the board, so points outside
        /// snap to the nearest edge cell; x 60 with rect x -200, width 400, 4 columns gives 260 /
        /// 400 * 4 = 2.6, so column 2.
        /// </summary>
        private static Vector2Int GetCoordinatesFromLocalPosition(Rect rect, Vector2Int boardSize, Vector3 position)
        {
            var x = Mathf.Clamp(Mathf.FloorToInt((position.x - rect.x) / rect.width * boardSize.x), 0, boardSize.x - 1);
            var y = Mathf.Clamp(Mathf.FloorToInt((position.y - rect.y) / rect.height * boardSize.y), 0, boardSize.y - 1);

            return new Vector2Int(x, y);
        }
        
        private static Vector2 GetAnchorMinFromCoordinates(Rect rect, Vector3 cellSizePercentage, Vector2Int coordinates)
        {
            // Anchors are fractions of the parent: in a 4-column board, column 2 starts at 0.5 and
            // its anchor max is 0.75.
            return new Vector2(coordinates.x * cellSizePercentage.x, coordinates.y * cellSizePercentage.y);
        }
        
        private static Vector2 GetAnchorMaxFromCoordinates(Rect rect, Vector3 cellSizePercentage, Vector2Int coordinates)
        {
            return new Vector2(cellSizePercentage.x + coordinates.x * cellSizePercentage.x, cellSizePercentage.y + coordinates.y * cellSizePercentage.y);
        }

        public Vector2 GetPositionFromCoordinates(Vector2Int coordinates)
            => transform.TransformPoint(GetLocalPositionFromCoordinates(coordinates));

        public Vector2 GetLocalPositionFromCoordinates(Vector2Int coordinates)
            => GetLocalPositionFromCoordinates(Transform.rect, Size, coordinates);

        public Vector2Int GetCoordinatesFromLocalPosition(Vector3 position)
            => GetCoordinatesFromLocalPosition(Transform.rect, Size, position);

        public Vector2Int GetCoordinatesFromPosition(Vector3 position)
            => GetCoordinatesFromLocalPosition(transform.InverseTransformPoint(position));

        private static Vector2 GetCellPercentage(Vector2Int boardSize) => new Vector2(1f / boardSize.x, 1f / boardSize.y);

        /// <summary>
        /// Yields the same anchors SetElementLayout assigns, which is what lets GetElementAt find a
        /// snapped child by them.
        /// </summary>
        public Tuple<Vector2, Vector2> GetAnchorsFromCoordinates(Vector2Int coordinates)
        {
            var rect = Transform.rect;
            var boardSize = Size;

            var cellPercentage = GetCellPercentage(boardSize);
            
            var min = GetAnchorMinFromCoordinates(rect, cellPercentage, coordinates);
            var max = GetAnchorMaxFromCoordinates(rect, cellPercentage, coordinates);

            return Tuple.Create(min, max);
        }
        
        public RectTransform GetElementAt(Vector2Int coordinates)
        {
            // Matches anchors with Vector2 ==, which Unity treats as approximate equality; returns
            // null when no child sits in that cell.
            var (min, max) = GetAnchorsFromCoordinates(coordinates);
            
            return Transform
                .Cast<Transform>()
                .Select(child => child as RectTransform)
                .FirstOrDefault(rt => rt.anchorMin == min && rt.anchorMax == max);
        }

        /// <summary>
        /// Left empty because the horizontal pass, which Unity's layout system runs first, already
        /// sets both anchor axes.
        /// </summary>
        public void SetLayoutVertical()
        {
        }

        public void SetLayoutHorizontal()
        {
            var rect = Transform.rect;
            var boardSize = Size;

            var cellPercentage = GetCellPercentage(boardSize);

            for (var i = 0; i < transform.childCount; i++)
            {
                SetElementLayout(transform.GetChild(i) as RectTransform, rect, boardSize, cellPercentage);
            }
        }

        public void SetElementLayout(RectTransform rectTransform)
        {
            var boardSize = Size;
            
            SetElementLayout(rectTransform, Transform.rect, boardSize, GetCellPercentage(boardSize));
        }

        /// <summary>
        /// Reads the cell from the child's current local position before its anchors change, then
        /// stretches the anchors over that cell and zeroes the offsets so the child fills it
        /// exactly.
        /// </summary>
        private static void SetElementLayout(RectTransform rectTransform, Rect rect, Vector2Int boardSize, Vector2 cellPercentage)
        {
            var localPosition = rectTransform.localPosition;
            var coordinates = GetCoordinatesFromLocalPosition(rect, boardSize, localPosition);
            var min = GetAnchorMinFromCoordinates(rect, cellPercentage, coordinates);
            var max = GetAnchorMaxFromCoordinates(rect, cellPercentage, coordinates);

            rectTransform.anchorMin = min;
            rectTransform.anchorMax = max;
            
            // Reset offsets
            rectTransform.offsetMax = zero;
            rectTransform.offsetMin = zero;
            rectTransform.sizeDelta = zero;

            // Fix position on Z axis
            var position = rectTransform.localPosition;
            position.z = 0;
            rectTransform.localPosition = position;
        }

        /// <summary>
        /// Rebuilds synchronously, whereas OnValidate only marks the layout for the next rebuild.
        /// </summary>
        public void Refresh() => LayoutRebuilder.ForceRebuildLayoutImmediate(Transform);

        private void OnValidate()
        {
            if (autoUpdate)
                LayoutRebuilder.MarkLayoutForRebuild(Transform);
        }

        private void OnDrawGizmos()
        {
            if (!drawGizmos) return;

            // Draws a world-space sphere of radius 0.25 at every cell centre.
            for (var i = 0; i < columns; i++)
            {
                for (var j = 0; j < rows; j++)
                {
                    var localPos = GetLocalPositionFromCoordinates(new Vector2Int(i, j));
                    Gizmos.DrawSphere(transform.TransformPoint(localPos), 0.25f);
                }
            }
        }
    }
}
