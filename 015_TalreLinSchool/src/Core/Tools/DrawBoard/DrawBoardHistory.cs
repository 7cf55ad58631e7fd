/*
 * Keeps an undo history of pencil strokes. When the board reports a finished move, the pencil's
 * points are saved as cell coordinates in that pencil's own list, and the pencil is pushed onto a
 * shared change stack. Rewind pops the latest change across all pencils and restores that pencil's
 * previous snapshot.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace TalreLin.School.Core.Tools.DrawBoard {

    [RequireComponent(typeof(DrawBoard))]
    public class DrawBoardHistory : MonoBehaviour {

        [SerializeField]
        private DrawBoard drawBoard;

        /// <summary>
        /// This limit applies per pencil: past it, that pencil's oldest snapshot is dropped.
        /// </summary>
        [SerializeField]
        private int historyCapacity = 50;

        private Dictionary<DrawPencil, List<List<Vector2Int>>> pencilHistoryMap = new Dictionary<DrawPencil, List<List<Vector2Int>>>();
        private List<DrawPencil> pencilChangeStack = new List<DrawPencil>();

        public void Start() {
            drawBoard.OnPencilRemoved += OnPencilRemoved;
            drawBoard.OnPencilMoveEnd += OnPencilMoveEnd;
        }

        public void OnDestroy() {
            drawBoard.OnPencilRemoved -= OnPencilRemoved;
            drawBoard.OnPencilMoveEnd -= OnPencilMoveEnd;
        }

        private void OnPencilRemoved(DrawPencil drawPencil) {
            // Unity's bool check is false for a destroyed pencil.
            if (drawPencil) {
                ClearPencilHistory(drawPencil);
            }
        }

        public void ClearPencilHistory(DrawPencil drawPencil) {
            pencilHistoryMap.Remove(drawPencil);
            pencilChangeStack.RemoveAll(p => p == drawPencil);
        }

        private void OnPencilMoveEnd(DrawPencil drawPencil) {

            if (!drawPencil.enabled) {
                return;
            }

            // These are absolute cell coordinates, unlike the pencil-relative ones in
            // DrawBoardState.
            var coordinates = drawPencil.Points.Select(p => drawBoard.Board.GetCoordinatesFromPosition(p)).ToList();

            if (!coordinates.Any()) {
                return;
            }

            if (!pencilHistoryMap.TryGetValue(drawPencil, out var history)) {
                history = new List<List<Vector2Int>>();
                pencilHistoryMap[drawPencil] = history;
            }

            // A move that ends on the same points as the last snapshot adds no undo step.
            if (!history.Any() || !history.Last().SequenceEqual(coordinates)) {
                history.Add(coordinates);
                pencilChangeStack.Add(drawPencil);
                if (history.Count > historyCapacity) {
                    history.RemoveAt(0);
                }
            }
        }

        public void Rewind() {
            if (pencilChangeStack.Count > 0) {
                var changedPencil = pencilChangeStack.Last();

                pencilChangeStack.RemoveAt(pencilChangeStack.Count - 1);

                if (changedPencil) {

                    // The last snapshot is the pencil's current shape, so it is dropped and the
                    // one before it restored; with none left, the pencil is cleared. A pencil
                    // destroyed since its change is only popped.
                    var history = pencilHistoryMap[changedPencil];
                    if (history.Count > 0) {
                        history.RemoveAt(history.Count - 1);
                    }

                    changedPencil.Points = history.Any()
                        ? history.Last().Select(p => drawBoard.Board.GetPositionFromCoordinates(p))
                        : Enumerable.Empty<Vector2>();

                    // Keeps the board's state in line with the restored points.
                    drawBoard.RefreshPencils();
                }
            }
        }
    }
}
