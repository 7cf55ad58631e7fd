/*
 * Keeps an ArcCollider2D matched to a CirclePart. It subscribes to the part's onParamsChanged and,
 * on each change, passes the collider the negated rotation, the slice angle, half the diameter as
 * a radius, and its own gradient.
 */
using UnityEngine;

namespace VALROVIA.FractionTool.Circle
{
    public class CirclePartCollider : MonoBehaviour
    {
        [SerializeField] private ArcCollider2D arcCollider;
        [SerializeField] private CirclePart circlePart;

        [SerializeField] private float gradient = 0.1f;

        public float Gradient
        {
            get { return gradient; }
        }

        private void Awake()
        {
            // do not wait start for CirclePart init
            if (circlePart != null)
                SetCirclePart(circlePart);
        }

        public void SetGradient(float _gradient)
        {
            gradient = _gradient;
            if (circlePart != null)
                RefreshCollider(circlePart);
        }

        public void SetCirclePart(CirclePart _part)
        {
            // Unsubscribes from the previous part first, so Awake's call with the same part does
            // not add the handler twice. When null is passed, the old part is unsubscribed but
            // stays stored. The collider is not refreshed here; it updates on the part's next
            // change.
            if (circlePart != null)
                circlePart.onParamsChanged -= RefreshCollider;

            if (_part != null)
            {
                circlePart = _part;
                circlePart.onParamsChanged += RefreshCollider;
            }
        }

        private void RefreshCollider(CirclePart _circlePart)
        {
            arcCollider.SetParams(-_circlePart.RotateAngle, _circlePart.SliceAngle, _circlePart.Diameter * 0.5f,
                gradient);
        }
    }
}
