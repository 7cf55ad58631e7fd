/*
 * Implements IDragHandler with an empty OnDrag, so drags reaching this object change neither the
 * referenced part nor its collider.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VALROVIA.FractionTool.Circle
{
    public class CirclePartInteractor : MonoBehaviour, IDragHandler
    {
        [SerializeField] private CirclePart circlePart;
        [SerializeField] private CirclePartCollider circlePartCollider;

        public void OnDrag(PointerEventData eventData)
        {
        }
    }
}
