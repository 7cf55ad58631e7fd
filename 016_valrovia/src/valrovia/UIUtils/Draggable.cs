/*
 * Moves an object with the pointer during a drag and raises an event on each move and at the end.
 * It converts the screen distance since the drag began into world units of the main orthographic
 * camera. During a drag it sets the injected multi-touch manager's input block and stops that
 * manager's current touchable, then clears the block when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Zenject;

namespace VALROVIA.UIUtils
{
    [RequireComponent(typeof(BoxCollider))]
    public class Draggable3D : DraggableBase, Interaction3D { }
    [RequireComponent(typeof(BoxCollider2D))]
    public class Draggable2D : DraggableBase, Interaction2D { }

    public abstract class DraggableBase : InteractionBase, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Inject]
        MultiTouchMgr multiTouchManager = null;

        [SerializeField]
        protected UnityEvent _OnDrag;
        [SerializeField]
        protected UnityEvent _OnDragEnd;

        public event UnityAction OnDrag
        {
            add => _OnDrag.AddListener(value);
            remove => _OnDrag.RemoveListener(value);
        }
        public event UnityAction OnDragEnd
        {
            add => _OnDragEnd.AddListener(value);
            remove => _OnDragEnd.RemoveListener(value);
        }

        public bool isDraggable = true;

        private Vector2 dragStartPositionInScreen;
        private Vector3 dragStartPosition;
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (isDraggable)
            {
                // The start screen and world positions are stored so each move is computed from
                // the start, not accumulated per event.
                dragStartPositionInScreen = eventData.position;
                dragStartPosition = transform.position;
            }
            // The input block and the stop apply even when isDraggable is false.
            if (multiTouchManager != null)
            {
                multiTouchManager.m_BlockInput = true;
                if (multiTouchManager.CurrentTouchable != null)
                {
                    multiTouchManager.CurrentTouchable.Stop();
                }
            }
        }
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (isDraggable)
            {
                Drag(eventData.position);
            }
        }
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (isDraggable)
            {
                // The final pointer position is applied first, so _OnDrag fires once more before
                // _OnDragEnd.
                Drag(eventData.position);
                _OnDragEnd.Invoke();
            }
            if (multiTouchManager != null)
            {
                multiTouchManager.m_BlockInput = false;
            }
        }

        private void Drag(Vector2 newPosInScreen)
        {
            // Visible world size of the orthographic camera: height is twice orthographicSize and
            // width is height times aspect; for example, size 5 and aspect 16/9 give 10 by about
            // 17.78 units.
            var cameraRect = new Vector2();
            cameraRect.y = Camera.main.orthographicSize * 2;
            cameraRect.x = cameraRect.y * Camera.main.aspect;


            var dragDifInScreen = newPosInScreen - dragStartPositionInScreen;
            // Converts pixels to world units per axis: on a 1920x1080 screen with the camera
            // above, a 100-pixel move to the right becomes 100 × 17.78 / 1920 ≈ 0.93 units.
            dragDifInScreen.x *= cameraRect.x / Screen.width;
            dragDifInScreen.y *= cameraRect.y / Screen.height;

            // The Vector2-to-Vector3 cast leaves z at 0, so depth stays at its starting value.
            transform.position = dragStartPosition + (Vector3)dragDifInScreen;

            _OnDrag.Invoke();
        }

    }
}
