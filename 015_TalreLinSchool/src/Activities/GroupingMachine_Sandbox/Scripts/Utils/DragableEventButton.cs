/*
 * Raises Clicked on pointer up only if the transform moved less than displacementSensitity world
 * units since pointer down, so dragging the object does not count as a click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Utils
{
    public class DragableEventButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private float displacementSensitity = 0.5f;

        public UnityEvent Clicked = new UnityEvent();

        private Vector3 positionBeforePointerDown;

        public void OnPointerUp(PointerEventData eventData)
        {
            var positionAfterPointerUp = transform.position;

            // With the default of 0.5, a move of 0.3 units still fires Clicked, but a move of 0.6
            // does not.
            if (Vector3.Distance(positionBeforePointerDown, positionAfterPointerUp) < displacementSensitity)
            {
                Clicked.Invoke();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            positionBeforePointerDown = transform.position;
        }
    }
}
