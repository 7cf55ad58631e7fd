/*
 * Lets a UI object follow the mouse while it is dragged, and returns it to where the drag began
 * when released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.StatSandbox.Test
{
    //-----------------------------------------------------------
    public class StatDragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Vector3 startPosition;

        public void OnBeginDrag(PointerEventData eventData)
        {
            startPosition = transform.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Uses Input.mousePosition rather than the event's pointer; the Vector2 cast drops z,
            // so the object lands at z 0.
            transform.position = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            transform.position = startPosition;
        }
    }
}
