/*
 * Lets the user drag the divider line around the circle to choose a denominator. OnPointerDown
 * stores the current numerator. OnBeginDrag stops the divider from re-aligning itself on fraction
 * changes. Each OnDrag turns the pointer direction into an angle and snaps the circle's
 * denominator to the nearest allowed part count. OnEndDrag snaps the line to exactly one part's
 * angle and turns re-alignment back on. The numerator captured at press time is reused for every
 * SetFraction during the drag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
namespace VALROVIA.FractionTool.Circle {
    public class CircleDividerDragHandler : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler, IBeginDragHandler {
        [SerializeField] CircleLineDivider circleLineDivider;
        /// <summary>
        /// When this list is non-empty, only these part counts can be chosen; when it is empty, any
        /// count from 1 to maxSubParts can be reached.
        /// </summary>
        [SerializeField] List<int> availablesParts = new List<int>();
        [SerializeField] int maxSubParts = 50;

        int numerator;
        int denominator;

        public void RefreshCircleFromAngle() {

            int subdiv = 0;
            float angle = circleLineDivider.AngleDegree;
            // Derives a part count from the angle of one part, for example -45° gives 360 / -45 =
            // -8 and then 8. An angle of 0 leaves 0, which the clamp below raises to 1.
            if (angle != 0) {
                subdiv = Mathf.Abs(Mathf.RoundToInt(360 / angle));
            }

            if (availablesParts.Count > 0) {
                float angleMinDif = float.MaxValue;
                int subDivChache = subdiv;
                for (int i = 0; i < availablesParts.Count; i++) {
                    float a = 0;
                    // Entries of 1 or less are treated as a 0° part, so small pointer angles
                    // select them.
                    if (availablesParts[i] > 1) {
                        a = 360f / availablesParts[i];
                    }

                    // Picks the entry whose part angle is closest to the pointer angle. For
                    // example, an angle of -100 with entries {2, 3, 4} gives differences 80, 20
                    // and 10, so 4 is chosen. The strict < keeps the earlier entry on ties.
                    float dif = Mathf.Abs(a - Mathf.Abs(angle));
                    if (dif < angleMinDif) {
                        angleMinDif = dif;
                        subDivChache = availablesParts[i];
                    }
                }
                subdiv = subDivChache ;
            }

            circleLineDivider.CircleFractionable.SetFraction(numerator, Mathf.Clamp(subdiv, 1, maxSubParts));
        }

        public void OnDrag(PointerEventData eventData) {
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            worldPos -= circleLineDivider.transform.position;
            // Atan2 is measured from the +x axis; subtracting π/2 makes 0 point straight up, with
            // clockwise angles negative (pointer to the right gives -π/2).
            float angle = Mathf.Atan2(worldPos.y, worldPos.x) - Mathf.PI * 0.5f;
            circleLineDivider.SetAngle(angle);
            RefreshCircleFromAngle();
        }

        public void OnEndDrag(PointerEventData eventData) {
            int subdiv = circleLineDivider.CircleFractionable.Denominator;
            if (subdiv > 1) {
                // The negative angle puts the line one part clockwise from the top, for example 4
                // parts gives -90°.
                float angle = -360f / subdiv * Mathf.Deg2Rad;
                circleLineDivider.SetAngle(angle);
            } else {
                circleLineDivider.SetAngle(0);
            }

            // Re-enabled only after the snap, so later fraction changes move the line again.
            circleLineDivider.EnbaleRefreshOnEvent(true);
        }

        public void OnPointerDown(PointerEventData eventData) {
            numerator = circleLineDivider.CircleFractionable.Numerator;
        }

        public void OnBeginDrag(PointerEventData eventData) {
            circleLineDivider.EnbaleRefreshOnEvent(false);
        }
    }
}
