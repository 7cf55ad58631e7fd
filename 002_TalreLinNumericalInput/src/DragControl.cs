using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.NumericalInput
{
    /// <summary>
    /// Lets the keypad be dragged: while enabled, the object follows the pointer in world space
    /// and keeps its z.
    /// </summary>
    public class DragControl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public event Action<PointerEventData> onDragBegin;
        public event Action<PointerEventData> onDrag;
        public event Action<PointerEventData> onDragEnd;

        private Vector3 dragOffset;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (!enabled) return;
            // Keeps the grabbed spot under the finger instead of jumping the centre to the pointer.
            dragOffset = ToWorld(eventData.position) - transform.position;
            onDragBegin?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!enabled) return;
            var position = ToWorld(eventData.position) - dragOffset;
            transform.position = new Vector3(position.x, position.y, transform.position.z);
            onDrag?.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!enabled) return;
            onDragEnd?.Invoke(eventData);
        }

        // Without a camera (overlay canvas) screen pixels are world units.
        private static Vector3 ToWorld(Vector2 screenPosition) =>
            Camera.main != null ? Camera.main.ScreenToWorldPoint(screenPosition) : (Vector3)screenPosition;
    }
}
