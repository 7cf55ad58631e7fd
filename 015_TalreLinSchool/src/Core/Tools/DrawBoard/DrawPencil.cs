/*
 * Keeps a UI polyline whose last vertex follows a draggable handle. Vertices are stored in this
 * object's local space, and Points converts them to and from world space. When a drag begins, a
 * provisional vertex is appended and then moved with the handle. On drag end, OnPencilMoveEnd
 * subscribers receive Accept to replace that vertex with world positions of their choice; with no
 * subscribers the drop position is used. AnimateDirection grows the line by tweening a new last
 * vertex instead of dragging.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins.Options;
using TalreLin.School.Stickers.Views.Movable;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace TalreLin.School.Core.Tools.DrawBoard
{
    public class DrawPencil : MonoBehaviour
    {
        [SerializeField] private Movable handle;

        [SerializeField] private UILineRenderer renderer;

        [SerializeField] private CanvasGroup canvasGroup;

        private List<Vector2> localPoints = new List<Vector2>();
        public Vector3 Pointer
        {
            // World position of the last vertex, or the origin when there are none.
            get => Points.LastOrDefault();
        }

        public IEnumerable<Vector2> Points
        {
            get => localPoints.Select(p => transform.TransformPoint(p)).Select(p => new Vector2(p.x, p.y));
            set
            {
                localPoints.Clear();

                foreach (var point in value)
                {
                    var localPoint = transform.InverseTransformPoint(point);
                    localPoints.Add(new Vector2(localPoint.x, localPoint.y));
                }

                // An empty list is drawn as a single point at the origin, so the renderer always
                // holds at least one point.
                renderer.Points = localPoints.Any() ? localPoints.ToArray() : new[] {Vector2.zero};

                ResetHandle();
            }
        }

        public IEnumerable<Vector2> LocalPoints
        {
            get
            {
                return localPoints;
            }
            set
            {
                // Redraws from the current list and moves the handle; AnimateDirection assigns the
                // list to itself to refresh both.
                renderer.Points = localPoints.Any() ? localPoints.ToArray() : new[] {Vector2.zero};

                ResetHandle();
            }
        }

        public Bounds Bounds
        {
            get => handle.moveBounds;
            set => handle.moveBounds = value;
        }
        
        public event PencilMoveEventHandler OnPencilMoveBegin;
        public event PencilMoveEndEventHandler OnPencilMoveEnd;
        public event PencilMoveEventHandler OnPencilMove;

        public void OnEnable()
        {
            canvasGroup.interactable = true;
            handle.dragEnabled = true;

            handle.MoveBegin += OnHandleMoveBegin;
            handle.Move += OnHandleMove;
            handle.MoveEnd += OnHandleEnd;
        }

        public void OnDisable()
        {
            // Sorting order is 0 when disabled, 2 while dragging and 1 after a drag.
            handle.GetComponent<Canvas>().sortingOrder = 0;
            canvasGroup.interactable = false;
            handle.dragEnabled = false;

            handle.MoveBegin -= OnHandleMoveBegin;
            handle.Move -= OnHandleMove;
            handle.MoveEnd -= OnHandleEnd;
        }
        
        #region Handle Events

        private void OnHandleMoveBegin(Movable handle, Vector3 position)
        {
            transform.SetAsLastSibling();

            // Rebuilt from the renderer, so a pencil showing only the placeholder origin point
            // starts with that point plus the handle's vertex.
            localPoints = renderer.Points.ToList();

            var handlePosition = handle.transform.localPosition;
            localPoints.Add(new Vector2(handlePosition.x, handlePosition.y));
            renderer.Points = localPoints.ToArray();

            handle.GetComponent<Canvas>().sortingOrder = 2;

            OnPencilMoveBegin?.Invoke(this);
        }

        private void OnHandleMove(Movable handle, Vector3 position)
        {
            var handlePosition = handle.transform.localPosition;
            // Overwrites the provisional vertex added when the drag began.
            localPoints[localPoints.Count - 1] = new Vector2(handlePosition.x, handlePosition.y);
            renderer.Points = localPoints.ToArray();

            OnPencilMove?.Invoke(this);
        }

        private void OnHandleEnd(Movable handle, Vector3 position)
        {
            handle.GetComponent<Canvas>().sortingOrder = 1;

            if (OnPencilMoveEnd != null)
            {
                OnPencilMoveEnd?.Invoke(this, Accept);
            }
            else
            {
                // Accept treats the drop position as a world position.
                Accept(new[] { position });
            }
        }

        #endregion

        private void Accept(IEnumerable<Vector3> acceptedPositions)
        {
            // Drops the provisional vertex; an empty acceptedPositions shrinks the line back and
            // returns the handle to the previous end.
            localPoints.RemoveAt(localPoints.Count - 1);
            foreach (var position in acceptedPositions)
            {
                localPoints.Add(transform.InverseTransformPoint(position));
            }
            renderer.Points = localPoints.ToArray();
            
            ResetHandle();
        }

        private void ResetHandle()
        {
            handle.transform.localPosition = localPoints.Any() ? localPoints.Last() : Vector2.zero;
        }

        public TweenerCore<Vector2, Vector2, VectorOptions> AnimateDirection(Vector3 direction, float duration = 5f)
        {
            // Stops any earlier tween targeting this pencil and leaves its vertex where it was;
            // SetTarget below is what lets this call find it.
            DOTween.Kill(this);

            if (!localPoints.Any())
            {
                localPoints.Add(Vector2.zero);
            }
            
            var localDirection = transform.InverseTransformVector(direction);
            var start = localPoints.Last();
            // The start is duplicated so the tween moves a new vertex; a local direction of (100,
            // 0) from (0, 0) ends at (100, 0).
            localPoints.Add(start);
            var end = start + new Vector2(localDirection.x, localDirection.y);

            return DOTween.To(() => localPoints.Last(), p =>
            {
                localPoints[localPoints.Count - 1] = p;
                LocalPoints = localPoints;
            }, end, duration).SetTarget(this);
        }

        /// <summary>
        /// Receives world positions that replace the provisional vertex.
        /// </summary>
        public delegate void PencilAcceptPoint(IEnumerable<Vector3> acceptedPositions);

        public delegate void PencilMoveEventHandler(DrawPencil drawPencil);

        public delegate void PencilMoveEndEventHandler(DrawPencil drawPencil, PencilAcceptPoint accept);
    }
}
