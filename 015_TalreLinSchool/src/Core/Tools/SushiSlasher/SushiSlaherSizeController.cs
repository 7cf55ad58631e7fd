/*
 * Resizes the slasher by vertical drag. OnPointerDown records the pointer in root's local space
 * and this object's local position. Each drag adds the pointer's vertical travel to that start y,
 * rounds it up and passes it to SushiSlasher.SetValue. While locked, drags are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.SushiSlasher
{
    public class SushiSlaherSizeController : MonoBehaviour, IDragHandler, IPointerDownHandler
    {
        [SerializeField]
        private Transform root = default;
        [SerializeField]
        private SushiSlasher sushiSlasher = default;
        
        Vector3 anchorPoint;
        Vector3 startPoint;
        /// <summary>
        /// Set by SushiSlasher while a cut runs and cleared by its Reset.
        /// </summary>
        public bool locked;

        public void OnDrag(PointerEventData eventData)
        {
            if(locked)
                return;
            
            Vector3 localPos = GetLocalPos(eventData);
            
            Vector3 locatPos = this.startPoint;
            locatPos.y += localPos.y - anchorPoint.y;
            // Example: start y 2.0 and a pointer moved 1.3 up gives 3.3, which rounds up to size
            // 4.
            int newSize = Mathf.CeilToInt(locatPos.y);
            sushiSlasher.SetValue(newSize);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            anchorPoint = GetLocalPos(eventData);
            startPoint = transform.localPosition;
        }

        private Vector3 GetLocalPos(PointerEventData eventData)
        {
            Vector3 globalPos = Camera.main.ScreenToWorldPoint(eventData.position);
            return this.root.InverseTransformPoint(globalPos);
        }
    }
}
