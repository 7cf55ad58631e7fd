/*
 * Lets the user drag a handle sideways to change how many pedestals SushiMultiPedestal shows, then
 * resizes its own 2D collider and moves its arrow to cover the row. OnPointerDown records the
 * starting pointer, position and count that OnDrag measures against, so each drag is relative to
 * where it began.
 */
using System.Linq;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.SushiMultiPedestal
{
    public class PedestalSizer : MonoBehaviour, IDragHandler, IPointerDownHandler
    {
        [SerializeField] private SushiMultiPedestal multiPedestal = default(SushiMultiPedestal);
        [SerializeField] private BoxCollider2D boxCollider = default(BoxCollider2D);
        [SerializeField] private GameObject arrow = default(GameObject);

        private Vector3 anchorPoint;
        private Vector3 startPoint;
        private int startPedestalCount;
        private int lastPedestalCount;


        private void Start()
        {
            this.RefreshColliderSize();
        }

        public void OnDrag(PointerEventData eventData)
        {
            var pointerPos = this.GetLocalPos(eventData);
            var newPos = this.startPoint;
            // Half the pointer's travel since the press, since pedestals sit 2 units apart: from
            // local x 0, dragging 4 units right gives 2, so 1 pedestal becomes 3; dragging 2.9
            // units gives 1.45, which rounds to 1.
            newPos.x += (pointerPos.x - this.anchorPoint.x) * 0.5f;
            var roundedX = Mathf.RoundToInt(newPos.x);
            if (this.startPedestalCount + roundedX != this.lastPedestalCount)
            {
                // Stores the unclamped sum, while the count sent on is kept at least 1.
                this.lastPedestalCount = this.startPedestalCount + roundedX;
                this.multiPedestal.SetPedestalCount(Mathf.Max(1, this.startPedestalCount + roundedX));
                this.RefreshColliderSize();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.anchorPoint = this.GetLocalPos(eventData);
            this.startPoint = this.transform.localPosition;
            this.startPedestalCount = this.multiPedestal.Pedestals.Count;
            this.lastPedestalCount = this.startPedestalCount;
        }

        private Vector3 GetLocalPos(PointerEventData eventData)
        {
            var worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            return this.transform.InverseTransformPoint(worldPos);
        }

        public void SetPedestalNumbers(int _count)
        {
            this.multiPedestal.SetPedestalCount(Mathf.Max(1, _count));
        }

        public void RefreshColliderSize()
        {
            var newScale = Vector3.zero;
            var newPos = Vector3.zero;

            // Pedestals sit at x 0, 2, 4 and so on, so width count*2+1 with offset width/2-0.5
            // spans from -0.5 to one unit past the last pedestal. For 3 pedestals: width 7, offset
            // 3, arrow x = 3+3.5-1.5 = 5.
            newScale.x = this.multiPedestal.Pedestals.Count * 2 + 1;
            newScale.y = 1.25f;

            this.boxCollider.size = newScale;

            newPos.x = newScale.x * 0.5f - 0.5f;
            newPos.y = -0.5f;


            this.boxCollider.offset = newPos;
            this.arrow.transform.localPosition = new Vector3(newPos.x + this.boxCollider.size.x * 0.5f - 1.5f, -0.75f, 0);
        }
    }
}
