/*
 * The handle that picks the denominator. It follows fraction changes by pointing at one part's
 * angle, keeps its angle within the clockwise half from the top, and each frame matches its length
 * to the circle's radius. The drag handler pauses the refresh on fraction changes during a drag.
 */
using UnityEngine;
namespace VALROVIA.FractionTool.Circle {
    public class CircleLineDivider : CircleLineController {
        [SerializeField] CircleFractionable circleFractionable;

        bool enbaleRefresh = true;
        public bool EnbaleRefresh {
            get { return enbaleRefresh; }
        }

        public Fractionable CircleFractionable {
            get {
                return circleFractionable;
            }
        }

        private void Awake() {
            // The subscription is made in Awake, so fraction changes from the start of the
            // circle's life move this line.
            circleFractionable.onFractionChange += RefeshAngle;
            SetCircleSize(2);
        }

        public void EnbaleRefreshOnEvent(bool _value) {
            enbaleRefresh = _value;
        }

        /// <summary>
        /// For example, a denominator of 4 gives 2π/4, and SetAngle(-π/2) gives -90°. A denominator
        /// of 1 or less leaves the line at the top.
        /// </summary>
        private void RefeshAngle(int _numerator, int _denominator) {
            if (enbaleRefresh) {
                float angle = 0;
                if (_denominator> 1)
                {
                    angle = (2 * Mathf.PI) / _denominator;
                }
                SetAngle(-angle);
            }
        }

        public override void SetAngle(float _angleRad) {
            angleDegree = _angleRad * Mathf.Rad2Deg;
            // Only -180..0 degrees can be reached, so the widest part the line can show is half
            // the circle.
            angleDegree = Mathf.Clamp(angleDegree, -180, 0);
            root.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleDegree));
        }

        void Update() {
            SetLenght(circleFractionable.Diameter * 0.5f);
        }

        /// <summary>
        /// Re-syncs to the current fraction whenever the object is enabled.
        /// </summary>
        private void OnEnable() {
            if (circleFractionable != null) {
                RefeshAngle(circleFractionable.Numerator, circleFractionable.Denominator);
            }
        }
    }
}
