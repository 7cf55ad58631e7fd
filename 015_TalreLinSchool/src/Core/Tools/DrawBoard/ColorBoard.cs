/*
 * Lays out a grid of coloured Image cells under a CanvasBoard and fills them from a colour list
 * whose length picks the pattern: one colour for all cells, one per cell, one per column or row,
 * or two in a checkerboard. Refresh sets the board size and then calls RefreshColors.
 * RefreshColors validates the count, reuses or creates one child per cell, and removes any surplus
 * children. The static helpers let other code check or round a colour count before calling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalreLin.School.Activities.AlgoBot_Sandbox;

using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using VALROVIA.Core;

namespace TalreLin.School.Core.Tools.DrawBoard {
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasBoard))]
    public class ColorBoard : MonoBehaviour {

        [SerializeField]
        private CanvasBoard board;

        [SerializeField]
        private Image colorPrefab;
        public CanvasBoard Board => board;

        public IEnumerable<Color> Colors => transform.Cast<Transform>()
            .Select(child => child.GetComponent<Image>().color);

        [Header("Debug")]
        [SerializeField]
        private bool refresh;

        /// <summary>
        /// Used when Refresh gets no colours and when the Debug refresh toggle fires.
        /// </summary>
        [FormerlySerializedAs("refreshColors")]
        [SerializeField]
        private Color[] defaultColors;

        private void Start() {
        }

        /// <summary>
        /// Size is set first because RefreshColors reads Board.Size; a null colour list falls back
        /// to defaultColors.
        /// </summary>
        public void Refresh(Vector2Int size, IEnumerable<Color> colors = null) {
            Board.Size = size;
            RefreshColors(colors ?? defaultColors);
        }

        public void RefreshColors(IEnumerable<Color> colors) {
            var colorCount = colors.Count();
            var size = Board.Size;
            var zero = Vector2.zero;

            AssertValidColorCount(colorCount, size);

            for (var i = 0; i < size.x; i++) {
                for (var j = 0; j < size.y; j++) {
                    // Cells are numbered with x as the outer index, matching the per-cell branch
                    // of GetColor: on a 3x4 board, cell (1,2) is child 6 (1*4+2).
                    var index = (i * size.y) + j;
                    var coordinates = new Vector2Int(i, j);
                    var (min, max) = Board.GetAnchorsFromCoordinates(coordinates);

                    // Existing children are reused in order and only the missing ones are
                    // instantiated, so repeated refreshes keep the same objects.
                    var child = index < Board.transform.childCount
                        ? Board.transform.GetChild(index).GetComponent<Image>()
                        : Instantiate(colorPrefab, Board.Transform);

                    var childTransform = child.transform as RectTransform;

                    childTransform.anchorMin = min;
                    childTransform.anchorMax = max;
                    childTransform.offsetMin = zero;
                    childTransform.offsetMax = zero;

                    child.color = GetColor(colors, colorCount, size, coordinates);

                    child.name = string.Format("({0},{1})", i, j);
                }
            }

            // Children past size.x*size.y are removed. In play mode Destroy only takes effect at
            // the end of the frame, so childCount does not drop and the loop walks indices up to
            // the captured length. In edit mode DestroyImmediate removes the child at once, so the
            // last child is dropped until the count fits.
            if (Application.isPlaying) {
                for (int i = size.x * size.y, length = Board.transform.childCount; i < length; i++) {
                    Destroy(Board.transform.GetChild(i).gameObject);
                }

            }
            else {

                while (Board.transform.childCount > (size.x * size.y)) {
                    DestroyImmediate(Board.transform.GetChild(Board.transform.childCount - 1).gameObject, true);
                }
            }
        }

        public static void AssertValidColorCount(int colorsCount, Vector2Int size) {
            if (ValidColorCounts(size).Contains(colorsCount) == false) {
                throw new ArgumentException("Amount of colors is incorrect: either 1, size.x * size.y, size.x or size.y");
            }
        }

        public static IEnumerable<int> ValidColorCounts(Vector2Int size) {
            yield return 1;
            yield return 2;
            yield return size.x;
            yield return size.y;
            yield return size.x * size.y;
        }

        /// <summary>
        /// Returns the valid count nearest to colorCount, and ties keep the earlier candidate in
        /// ValidColorCounts order: on a 4x4 board with 3 colours the distances are 2 to 1, 1 to 2
        /// and 1 to 4, so 2 is returned.
        /// </summary>
        public static int GetClosestValidColorCount(int colorCount, Vector2Int size) {

            var closest = int.MaxValue;
            var closestCount = 1;

            foreach (var count in ValidColorCounts(size)) {
                var distance = Math.Abs(colorCount - count);

                if (distance < closest) {
                    closest = distance;
                    closestCount = count;
                }

            }
            return closestCount;
        }

        public Color GetColor(IEnumerable<Color> colors, Vector2Int coordinates) {
            return GetColor(colors, colors.Count(), Board.Size, coordinates);
        }

        /// <summary>
        /// The checks run in this order and the first match wins: on a 2x2 board, two colours match
        /// size.y and are spread by y, not as a checkerboard. Counts matching no rule give black.
        /// </summary>
        public static Color GetColor(IEnumerable<Color> colors, int colorCount, Vector2Int size, Vector2Int coordinates) {
            if (colorCount == 1) {
                return colors.First();
            }

            if (colorCount == size.x * size.y) {
                return colors.ElementAt(coordinates.x * size.y + coordinates.y);
            }

            if (colorCount == size.y) {
                return colors.ElementAt(coordinates.y);
            }

            if (colorCount == size.x) {
                return colors.ElementAt(coordinates.x);
            }

            if (colorCount == 2) {
                // Cells whose x and y share parity take the first colour and the others take the
                // last, e.g. (0,0) and (1,1) first, (0,1) last.
                if (coordinates.x % 2 == coordinates.y % 2) {
                    return colors.First();
                }
                return colors.Last();
            }

            return Color.black;

        }

        private void OnValidate() {
            // The Debug flag works as an inspector button: it resets itself and recolours the
            // current board size with defaultColors.
            if (refresh) {
                refresh = false;
                RefreshColors(defaultColors);
            }
        }
    }

}
