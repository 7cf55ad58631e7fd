/*
 * Drives the filler handle. Dragging around the circle sets the filled slice, crossing the top
 * adds or removes a whole-circle part, and releasing snaps to the nearest part boundary and writes
 * the numerator back to the fractionable. lastAngle and fullCircle carry state between drag
 * events. Update keeps the handle's length and colour matched to the filler, and any onValueChange
 * from the filler also snaps the handle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace VALROVIA.FractionTool.Circle {
    public class CircleFillerDragHandler : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler {
        [SerializeField] CircleFractionable circleFranctionable;
        [SerializeField] CircleLinePartFiller circleLinePartFiller;
        [SerializeField] CircleLineController circleLineController;
        float lastAngle;
        /// <summary>
        /// Count of completed turns, seeded from the filler's stack at drag start.
        /// </summary>
        public int fullCircle;
        public void OnBeginDrag(PointerEventData eventData) {
            lastAngle = circleLineController.AngleDegree;
            fullCircle = circleLinePartFiller.GetFullCircles();
        }

        void Update() {
            circleLineController.SetLenght(circleLinePartFiller.Diameter * 0.5f);
            circleLineController.SetCircleColor(circleLinePartFiller.CurrentColor);

        }

        private void Awake() {
            circleLinePartFiller.onValueChange += OnFillerAngleChange;
            circleLineController.SetCircleSize(2f);
        }

        private void OnFillerAngleChange(CircleLinePartFiller _filler) {
            RoundNumerator();
        }

        public void OnDrag(PointerEventData eventData) {

            Vector3 worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            worldPos -= circleLinePartFiller.transform.position;

            float angle = Mathf.Atan2(worldPos.y, worldPos.x) - Mathf.PI * 0.5f;
            float degree = angle * Mathf.Rad2Deg;

            // Maps the angle into (-360, 0]. For example, a pointer 30° left of the top gives +30,
            // which becomes -330.
            if (degree > 0)
                degree -= 360;

            // A jump from below -270 to above -90 means the pointer crossed the top clockwise (for
            // example -350 to -10), so a turn is added. The reverse jump removes one.
            if ((degree) > -90 && lastAngle < -270) {
                fullCircle++;
                circleLinePartFiller.AddCirclePart();
            } else if (degree < -180 && lastAngle > -90) {
                fullCircle--;
                circleLinePartFiller.RemoveCirclePart();
            }

            // Dragging back past an empty circle holds the fill at zero.
            if (fullCircle < 0) {
                fullCircle = 0;
                degree = 0;
                angle = 0f;
            }

            // Without multiple wholes, a completed turn is undone and the fill is held at one full
            // circle.
            if (!circleFranctionable.EnableMultipleWhole && fullCircle > 0) {
                circleLinePartFiller.RemoveCirclePart();
                fullCircle = 0;
                degree = -360f;
                angle = - 2 * Mathf.PI;
            }

            lastAngle = degree;
            circleLineController.SetAngle(angle);

            // false keeps onValueChange silent, so the slice follows the pointer freely and only
            // snaps on release.
            circleLinePartFiller.SetPartAngle(degree, false);
        }

        public void OnEndDrag(PointerEventData eventData) {
            RoundNumerator();
            // Snapping runs first, so GetPartFilled reads a whole number of parts plus the full
            // circles below it.
            circleLinePartFiller.Fractionable.SetFraction(circleLinePartFiller.GetPartFilled(), circleLinePartFiller.Fractionable.Denominator);
        }

        /// <summary>
        /// Rounds the fill to the nearest multiple of 360 / denominator. For example, 4 parts at
        /// -100° gives a = 100, step 90, count 1, so both handle and slice go to -90°.
        /// </summary>
        private void RoundNumerator() {

            int denominator = circleLinePartFiller.Fractionable.Denominator;
            float angleStep = 0f;

            float a = circleLinePartFiller.AngleDegree;

            if (a > 0)
                a = a - 360;

            a = Mathf.Abs(a);

            if (denominator > 0) {
                angleStep = 360f / denominator;
            }

            if (denominator > 0) {
                int count = Mathf.RoundToInt(a / angleStep);

                float newAngle = -angleStep * count;
                circleLineController.SetAngle(newAngle * Mathf.Deg2Rad);
                circleLinePartFiller.SetPartAngle(-angleStep * count, false);
            } else {
                circleLineController.SetAngle(0);
            }
        }

        private void OnEnable() {
            if (circleFranctionable != null) {
                // For example, 3/4 gives 270, so the handle is set to -270°. 4/4 gives 360 % 360 =
                // 0, which puts the handle back at the top.
                float angle = 360f / circleFranctionable.Denominator * circleFranctionable.Numerator;
                angle %= 360;

                circleLineController.SetAngle(-angle * Mathf.Deg2Rad);
            }
        }

    }
}
