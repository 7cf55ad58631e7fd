/*
 * Marked obsolete, so any use produces a compiler warning. The component moves its own transform
 * with the pointer during a drag, keeping the grab offset and the original z, and raises begin,
 * drag and end events. Dragging is switched on or off through the Image's raycast target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace VALROVIA.NumericalInputTemporary
{
    [Obsolete("Do not use this input")]
    [RequireComponent(typeof(Image))]
    public class DragControl : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField] private bool canDrag = true;
        /// <summary>
        /// True only between OnBeginDrag and OnEndDrag.
        /// </summary>
        public bool IsDragging { get { return isDragging; } }

        private bool isDragging;
        private Vector3 dragOffset;
        private Image image;

        public event Action<PointerEventData> onDragBegin;
        public event Action<PointerEventData> onDrag;
        public event Action<PointerEventData> onDragEnd;

        private void Awake()
        {
            // The image must be cached before ActiveDrag, which writes to it.
            image = GetComponent<Image>();
            ActiveDrag(canDrag);
        }

        /// <summary>
        /// Turning raycastTarget off stops the Image from receiving pointer events, so no drag
        /// callbacks fire.
        /// </summary>
        public void ActiveDrag(bool active)
        {
            canDrag = active;
            image.raycastTarget = canDrag;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            isDragging = true;
            // Stores how far the pointer's world point sits from the object, so the object does
            // not jump to the pointer during the drag.
            dragOffset = Camera.main.ScreenToWorldPoint(eventData.position) - transform.position;
            onDragBegin?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Vector3 objPosition = Camera.main.ScreenToWorldPoint(eventData.position) - this.dragOffset;
            // Only x and y follow the pointer; z stays as it was.
            transform.position = new Vector3(objPosition.x, objPosition.y, this.transform.position.z);
            onDrag?.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            isDragging = false;
            onDragEnd?.Invoke(eventData);
        }
    }
}
