/*
 * Lays out child RectTransforms on a columns-by-rows grid whose row 0 is at the top. Children are
 * placed in sibling order, filling a column downward before moving to the next column, and a
 * GridElement on a child makes it span several cells. The whole layout runs in SetLayoutVertical
 * by setting each child's anchors and zeroing its offsets; the static helpers compute a cell's
 * anchors for any grid size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.AlgoBot_Sandbox
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public class DynamicGridLayout : MonoBehaviour, ILayoutGroup
    {
        [Range(1, 100)]
        [SerializeField]
        private int columns = 1;
        
        [Range(1, 100)]
        [SerializeField]
        private int rows = 1;

        public int Columns
        {
            get => columns;
            set => columns = value;
        }

        public int Rows
        {
            get => rows;
            set => rows = value;
        }

        /// <summary>
        /// Row y is measured down from the top: x 1, y 0 in a 4 by 2 grid gives a minimum of (0.25,
        /// 0.5) and a maximum of (0.5, 1).
        /// </summary>
        public static Vector2 GetAnchorMinForCell(int x, int y, int columns, int rows) =>
            GetAnchorMinForCell(x, y, 1f / columns, 1f / rows);

        public static Vector2 GetAnchorMinForCell(int x, int y, float widthCellPercentage, float heightCellPercentage)
        {
            return new Vector2(
                        x * widthCellPercentage, 
                        1f - heightCellPercentage - y * heightCellPercentage);
        }
        
        public static Vector2 GetAnchorMaxForCell(int x, int y, int columns, int rows) =>
            GetAnchorMaxForCell(x, y, 1f / columns, 1f / rows);

        public static Vector2 GetAnchorMaxForCell(int x, int y, float widthCellPercentage, float heightCellPercentage)
        {
            var anchorMin = GetAnchorMinForCell(x, y, widthCellPercentage, heightCellPercentage);
            return new Vector2(
                anchorMin.x + widthCellPercentage,
                anchorMin.y + heightCellPercentage);
        }
        
        public static Tuple<Vector2, Vector2> GetAnchorForCell(int x, int y, int columns, int rows) =>
            GetAnchorForCell(x, y, 1f / columns, 1f / rows);

        public static Tuple<Vector2, Vector2> GetAnchorForCell(int x, int y, float widthCellPercentage,
            float heightCellPercentage)
        {
            var anchorMin = GetAnchorMinForCell(x, y, widthCellPercentage, heightCellPercentage);
            
            var anchorMax = new Vector2(
                anchorMin.x + widthCellPercentage,
                anchorMin.y + heightCellPercentage);

            return Tuple.Create(anchorMin, anchorMax);
        }

        /// <summary>
        /// Empty because every anchor is set in the vertical pass.
        /// </summary>
        public void SetLayoutHorizontal()
        {
        }

        public void SetLayoutVertical()
        {
            var zero = Vector2.zero;
            // Columns and Rows setters skip the 1 to 100 Range; zero Rows or Columns makes the
            // integer modulo below throw DivideByZeroException.
            var widthCellPercentage = 1f / Columns;
            var heightCellPercentage = 1f / Rows;
            
            var row = 0;
            var column = 0;

            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                var rt = child as RectTransform;
                var gridElement = child.GetComponent<GridElement>();

                // A child without GridElement takes one cell.
                var size = gridElement ? gridElement.Size : Vector2Int.one;
                // Starting at the float extremes lets the first spanned cell set both corners; a 2
                // by 1 child at column 0, row 0 of a 4 by 2 grid gets (0, 0.5) to (0.5, 1).
                var minAnchor = new Vector2(float.MaxValue, float.MaxValue);
                var maxAnchor = new Vector2(float.MinValue, float.MinValue);
                
                // Cells past the last row or column are not clamped, so a span there pushes
                // anchors beyond 0 to 1.
                for (var j = 0; j < size.x; j++)
                for (var k = 0; k < size.y; k++)
                {
                    // For each child, the cells it spans are merged into one anchor box by min and max.
                    var (anchorMin, anchorMax) = GetAnchorForCell(column + j, row + k, widthCellPercentage, heightCellPercentage);

                    minAnchor = Vector2.Min(anchorMin, minAnchor);
                    maxAnchor = Vector2.Max(anchorMax, maxAnchor);
                }

                rt.anchorMin = minAnchor;
                rt.anchorMax = maxAnchor;
                
                // Reset offsets
                rt.offsetMax = zero;
                rt.offsetMin = zero;
                rt.sizeDelta = zero;
                
                // The child's height advances row, wrapping modulo Rows. When row returns to 0, column
                // moves to the next value modulo Columns, so layout continues from the first
                // position once every column has been used.
                row += size.y;
                row %= Rows;

                // Column advances by one even for children wider than one cell; with 2 rows, a
                // 2-tall child starting at row 1 reaches 3 % 2 = 1, so column stays unchanged.
                if (row != 0) continue;
                
                column++;
                column %= Columns;
            }
        }
    }
}
