/*
 * Ties a grid renderer, a ColorBoard of cell colours and a CanvasBoard of DrawPencil objects to
 * one DrawBoardState. SetState pushes a copy of a state into those components and rebuilds the
 * pencils, while the Refresh methods read the scene back into the state. Pencil move events are
 * relayed through this board's own events. At the end of a move, the last stroke segment is
 * snapped to grid cells along a row, column or 45 degree diagonal before listeners are told.
 */
using System.Collections.Generic;
using System.Linq;

using TalreLin.School.Activities.AlgoBot_Sandbox;

using UnityEngine.UI.Extensions;

using UnityEngine;
using UnityEngine.UI;

using VALROVIA.Core;

namespace TalreLin.School.Core.Tools.DrawBoard {
    [RequireComponent(typeof(RectTransform))]
    public class DrawBoard : MonoBehaviour, IStateable<DrawBoardState> {
        [Header("Dependencies")]
        [SerializeField]
        private CanvasBoard drawBoard;

        public CanvasBoard Board => drawBoard;

        [SerializeField]
        private ColorBoard colorBoard;
        private ColorBoard ColorBoard => colorBoard;

        [SerializeField]
        private UIGridRenderer gridRenderer;

        [SerializeField]
        private DrawPencil drawPencilPrefab;

        [SerializeField]
        private DrawBoardStateAsset startState;

        [Header("Parameters")]
        [SerializeField]
        private bool snapMiddlePoints = true;

        [SerializeField]
        private bool setStateOnStart = true;

        [SerializeField]
        private DrawBoardState state;

        /// <summary>
        /// Creates an empty default state on first access; Size below reads the field directly and
        /// is only used after SetState has assigned it.
        /// </summary>
        private DrawBoardState State => state ?? (state = new DrawBoardState());

        private int Size => state.size;

        /// <summary>
        /// Found by a component search on each call, so any DrawPencil under the board counts,
        /// including ones added without AddPencil.
        /// </summary>
        public IEnumerable<DrawPencil> Pencils => drawBoard.GetComponentsInChildren<DrawPencil>();

        public delegate void DrawPencilEventHandler(DrawPencil drawPencil);

        public event DrawPencilEventHandler OnPencilAdded;
        public event DrawPencilEventHandler OnPencilRemoved;
        public event DrawPencilEventHandler OnPencilMoveBegin;
        public event DrawPencilEventHandler OnPencilMove;
        public event DrawPencilEventHandler OnPencilMoveEnd;

        void Start() {
            if (setStateOnStart) {
                // Uses the start asset's state when one is assigned, otherwise the serialized
                // state; SetState clones it, so the asset itself is not changed.
                SetState(startState ? startState.state : State);
            }
        }

        public DrawPencil AddPencil(Vector2Int coordinates) {
            // The new pencil is placed at the cell's local position and registered, then the board
            // is refreshed to lay out its new child.
            var newPencil = Instantiate(drawPencilPrefab, drawBoard.Transform);

            newPencil.transform.localPosition = drawBoard.GetLocalPositionFromCoordinates(coordinates);

            AddPencil(newPencil);

            drawBoard.Refresh();

            return newPencil;
        }

        public DrawPencil AddPencil(DrawPencil drawPencil) {
            if (drawPencil.transform.parent != drawBoard.transform) {
                drawPencil.transform.SetParent(drawBoard.transform);
            }

            // The subscriptions made here are undone in RemovePencil, so pencils should be taken
            // off the board through it.
            drawPencil.transform.SetLocalZ(0f);
            drawPencil.OnPencilMoveBegin += OnPencilMoveBeginHandler;
            drawPencil.OnPencilMove += OnPencilMoveHandler;
            drawPencil.OnPencilMoveEnd += OnPencilMoveEndHandler;

            OnPencilAdded?.Invoke(drawPencil);
            return drawPencil;
        }

        public void ClearPencils() {
            foreach (var pencil in Pencils) {
                RemovePencil(pencil);
            }
        }

        public void RemovePencil(DrawPencil drawPencil) {
            drawPencil.OnPencilMoveBegin -= OnPencilMoveBeginHandler;
            drawPencil.OnPencilMove -= OnPencilMoveHandler;
            drawPencil.OnPencilMoveEnd -= OnPencilMoveEndHandler;

            // Listeners are told before the object is destroyed, so they still receive a live
            // pencil. In the editor outside play mode Destroy cannot be used, hence
            // DestroyImmediate.
            OnPencilRemoved?.Invoke(drawPencil);

            if (Application.isEditor && !Application.isPlaying) {
                DestroyImmediate(drawPencil.gameObject, true);
            }
            else {
                Destroy(drawPencil.gameObject);
            }
        }

        public Vector2Int GetPencilOriginCoordinates(DrawPencil pencil) {
            return Board.GetCoordinatesFromPosition(pencil.transform.position);
        }

        /// <summary>
        /// Point coordinates are made relative to the pencil's own cell: a pencil at (2,3) with a
        /// point at cell (4,3) gives (2,0).
        /// </summary>
        public IEnumerable<Vector2Int> GetPencilPointsCoordinates(DrawPencil pencil) {
            return pencil.Points.Select(p => Board.GetCoordinatesFromPosition(p)
                - Board.GetCoordinatesFromPosition(pencil.transform.position));
        }

        private void OnPencilMoveBeginHandler(DrawPencil drawPencil) {
            OnPencilMoveBegin?.Invoke(drawPencil);
        }

        private void OnPencilMoveHandler(DrawPencil drawPencil) {
            OnPencilMove?.Invoke(drawPencil);
        }

        private void OnPencilMoveEndHandler(DrawPencil drawPencil, DrawPencil.PencilAcceptPoint accept) {
            // snaps to X,Y origin or 45 angles
            var points = drawPencil.Points;
            // Needs at least two points: the last segment runs from the second-to-last point to
            // the last, both converted to board-local space.
            var lastPoint = drawBoard.transform.InverseTransformPoint(points.Last());
            var nearLastPoint = drawBoard.transform.InverseTransformPoint(points.ElementAt(points.Count() - 2));

            var snapPositions = Enumerable.Empty<Vector3>();

            var coordinates = drawBoard.GetCoordinatesFromLocalPosition(lastPoint);
            var nearCoordinates = drawBoard.GetCoordinatesFromLocalPosition(nearLastPoint);

            // Snapping only happens when the segment ends inside the board rect and reaches
            // another cell; otherwise accept gets an empty set.
            if (!coordinates.Equals(nearCoordinates) && drawBoard.Transform.rect.Contains(lastPoint)) {

                snapPositions = GetSnapPositions(nearCoordinates, coordinates, snapMiddlePoints);
            }

            // The pencil decides what to do with the snap positions; the state is then re-read,
            // and OnPencilMoveEnd fires only when something was snapped.
            accept(snapPositions);

            RefreshPencils();

            if (snapPositions.Any()) {
                OnPencilMoveEnd?.Invoke(drawPencil);
            }
        }

        /// <summary>
        /// Only rows, columns and exact diagonals are accepted. From (1,1) to (4,4) the step is
        /// (1,1) and the cells (2,2), (3,3) and (4,4) are yielded, or only (4,4) without middle
        /// points; from (1,1) to (3,2) nothing is yielded. The yielded positions are in world
        /// space.
        /// </summary>
        private IEnumerable<Vector3> GetSnapPositions(Vector2Int origin, Vector2Int target, bool snapMiddlePoints) {

            var sameX = target.x == origin.x;
            var sameY = target.y == origin.y;
            var diagonal = Mathf.Abs(origin.x - target.x) == Mathf.Abs(origin.y - target.y);

            if (!sameX && !sameY && !diagonal) {
                yield break;
            }

            var x = target.x > origin.x ? 1 : target.x == origin.x ? 0 : -1;
            var y = target.y > origin.y ? 1 : target.y == origin.y ? 0 : -1;
            var increment = new Vector2Int(x, y);

            if (snapMiddlePoints) {
                while (origin != target) {
                    origin += increment;
                    yield return drawBoard.GetPositionFromCoordinates(
                        new Vector2Int(origin.x, origin.y));
                }
            }
            else {
                yield return drawBoard.GetPositionFromCoordinates(new Vector2Int(target.x, target.y));
            }
        }

        public DrawBoardState GetState() {
            return state.Clone();
        }

        private void SetState() {
            SetState(State);
        }

        public void SetState(DrawBoardState state) {
            // The argument is cloned so later edits by the caller don't reach this board.
            this.state = state.Clone();

            // A state of size n gives an n by n grid and colour board and an (n+1) by (n+1) draw
            // board. The colour board must be sized first, because SetDrawBoardSize reads its cell
            // size.
            var sizeTwo = new Vector2Int(Size, Size);
            SetGridRendererSize(sizeTwo);
            SetColorBoardSize(sizeTwo, this.state.colors);
            SetDrawBoardSize(sizeTwo);
            SetPencils(this.state.pencils);
        }

        private void SetPencils(IEnumerable<DrawPencilState> pencils) {

            ClearPencils();

            foreach (var pencilState in pencils) {
                var pencil = AddPencil(pencilState.coordinates);
                pencil.transform.position = Board.GetPositionFromCoordinates(pencilState.coordinates);
                // Stored points are offsets from the pencil's cell, turned back into world
                // positions here, reversing GetPencilPointsCoordinates.
                pencil.Points = pencilState.points.Select(p => Board.GetPositionFromCoordinates(pencilState.coordinates + p));
                Board.SetElementLayout(pencil.transform as RectTransform);
            }
        }

        private void SetGridRendererSize(Vector2Int sizeTwo) {
            gridRenderer.GridColumns = sizeTwo.x;
            gridRenderer.GridRows = sizeTwo.y;
        }

        private void SetColorBoardSize(Vector2Int sizeTwo, IEnumerable<Color> colors) {
            colorBoard.Refresh(sizeTwo, colors);
        }

        private void SetDrawBoardSize(Vector2Int size) {
            // Widening the rect by half a colour cell on each side makes each of the n+1 draw
            // cells as wide as a colour cell, given an even split: a board 400 wide with 4 cells
            // gives 100 per cell, and 500 over 5 is again 100.
            var cellSizeHalf = colorBoard.Board.CellSize * .5f;
            drawBoard.Size = new Vector2Int(size.x + 1, size.y + 1);
            drawBoard.Transform.offsetMin = new Vector2(-cellSizeHalf.x, -cellSizeHalf.y);
            drawBoard.Transform.offsetMax = new Vector2(cellSizeHalf.x, cellSizeHalf.y);
        }

        /// <summary>
        /// Reads the scene into the state and applies it again, which rebuilds every pencil from
        /// the values just read.
        /// </summary>
        public void RefreshAndSetState() {
            RefreshState();
            SetState();
        }

        public void RefreshState() {
            RefreshSize();
            RefreshColors();
            RefreshPencils();
        }

        private void RefreshSize() {
            // Undoes the +1 from SetDrawBoardSize, giving the colour-grid size.
            State.size = drawBoard.Size.x - 1;
        }

        private void RefreshColors() {
            State.colors = ColorBoard.Colors.ToList();
        }

        public void RefreshPencils() {
            // Called after each move end and by history rewinds, so the state keeps up with the
            // pencils in the scene.
            State.pencils = Pencils.Select(pencil => new DrawPencilState() {
                coordinates = Board.GetCoordinatesFromPosition(pencil.transform.position),
                points = GetPencilPointsCoordinates(pencil).ToList()
            }).ToList();
        }
    }
}
