/*
 * Moves the circle with the pointer while keeping the offset at which it was grabbed. Every frame
 * it also sets its CircleCollider2D radius to 0.475 × the circle's diameter, just inside the drawn
 * radius of half the diameter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace VALROVIA.FractionTool.Circle {
    public class CircleDrageable : MonoBehaviour, IBeginDragHandler, IDragHandler {
        [SerializeField] CircleFractionable circleFractionable;
        [SerializeField] CircleCollider2D collider;

        Vector3 startAnchor = Vector3.zero;
        public void OnBeginDrag(PointerEventData eventData) {
            Vector3 wMouse = Camera.main.ScreenToWorldPoint(eventData.position);
            // The grab offset from the circle's centre, subtracted in OnDrag so the centre does
            // not jump onto the pointer.
            startAnchor = wMouse - circleFractionable.transform.position;
        }

        public void OnDrag(PointerEventData eventData) {
            Vector3 wMouse = Camera.main.ScreenToWorldPoint(eventData.position);
            circleFractionable.transform.position = wMouse - startAnchor;   
        }

        private void Update() {
            if (circleFractionable != null) {
                collider.radius = circleFractionable.Diameter * 0.475f;
            }
        }
    }
}
