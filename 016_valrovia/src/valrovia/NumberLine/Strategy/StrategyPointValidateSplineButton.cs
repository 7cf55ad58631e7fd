/*
 * A validate button that follows a spline's centre, sitting 1.3 units above or below it on the
 * same side of y = 0. It is clamped inside margins derived from the screen in Start. When clamped
 * at a side edge, its arrow turns toward the off-screen centre, and otherwise it rests at 90
 * degrees.
 */
using DG.Tweening;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy
{
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class StrategyPointValidateSplineButton : StrategyPointValidateButton
    {
        [SerializeField]
        private NumberLineSpline targetSpline;
        [SerializeField]
        private Transform arrow;
        float xRange;
        float yRange;

        void Start()
        {
            targetSpline.onRefreshed += SplineRefreshed;
            arrow.eulerAngles = new Vector3( 0, 90);

            Vector2 size = new Vector2(Screen.width, Screen.height);
            // The screen's top-right corner in world space, minus margins, gives symmetric limits.
            // A corner at x = 8 gives xRange 5.5, so x is kept within ±5.5.
            xRange = Camera.main.ScreenToWorldPoint(size).x - 2.5f;
            yRange = Camera.main.ScreenToWorldPoint(size).y - 1.8f;
        }

        void OnDestroy()
        {
            targetSpline.onRefreshed -= SplineRefreshed;
        }

        private void SplineRefreshed(NumberLineSpline spline)
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            // A centre y of 0.5 places the button at 1.8, and -0.2 places it at -1.5. A centre
            // exactly at 0 goes below.
            Vector2 pos = new Vector2(targetSpline.Center.x, targetSpline.Center.y + (targetSpline.Center.y > 0 ? 1.3f : -1.3f));
            pos.y = Mathf.Clamp(pos.y, -yRange, yRange);
            if (pos.x < -xRange || pos.x > xRange) 
            {
                // A y rotation of 0 when past the left limit and 180 when past the right.
                arrow.DORotate(new Vector3(0, pos.x < -xRange ? 0 : 180), 0.2f);
                pos.x = Mathf.Clamp(pos.x, -xRange, xRange); 
            }
            else 
            {
                arrow.DORotate(new Vector3(0, 90), 0.2f);
            }
            
            transform.position = pos;
        }

        /// <summary>
        /// Repositions at once on activation instead of waiting for the next spline refresh.
        /// </summary>
        public override void SetActive(bool active)
        {
            base.SetActive(active);
            if (active)
            {
                UpdatePosition();
            }
        }

    }
}
