/*
 * An edge button that brings the current point back into view. Each instance records in Awake
 * whether it sits left of world x = 0. It shows only while the current-point view is visible, off
 * screen, and on that same side. A click scrolls the number line to the creator manager's snap
 * target point. Hidden means a scale of (0, 1.5, 1), which has zero width and is tweened to one
 * when shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System;
using DG.Tweening;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyMoveToLastPointButton : MonoBehaviour
    {
        [Inject]
        private INumberLineController numberLineController;

        [Inject]
        private StrategyCreatorManager creatorManager;

        [SerializeField]
        private StrategyCreatorCurrentPointView currentPointView;

        [SerializeField]
        private Button button;

        Vector3 defaultScale = new Vector3(0, 1.5f, 1);

        bool buttonEnabled;
        bool isShown;

        bool isLeftButton;

        private void Awake() {
            isLeftButton = transform.position.x < 0;
        }

        private void Start() {
            transform.localScale = defaultScale;
            button.onClick.AddListener(OnClick);

            currentPointView.onVisible += CurrentPointPointerChangeVisible;
            currentPointView.onDisplayInScreen += DisplayButton;
        }

        private void OnDestroy() {
            currentPointView.onVisible -= CurrentPointPointerChangeVisible;
            currentPointView.onDisplayInScreen -= DisplayButton;
        }

        /// <summary>
        /// Losing visibility hides the button at once. DisplayButton ignores position updates until
        /// visibility returns.
        /// </summary>
        void CurrentPointPointerChangeVisible(bool visible) {
            buttonEnabled = visible;
            if (!buttonEnabled) Show(false);
        }

        void DisplayButton(bool inScreen) {
            if (!buttonEnabled) return;
            if (inScreen) {
                Show(false);
            }
            else {
                bool onLeft = (currentPointView.transform.position.x < 0);
                Show(onLeft == isLeftButton);
            }
        }

        void OnClick() {
            Show(false);

            NumberLinePoint currentPoint = creatorManager.SnapTargetPoint;
            if (currentPoint == null) return;

            // Offset is minus the value times the zoomed step, scaled down by 10 to the ten-power.
            // For example a value of 3, step 2 and power 1 give -3*2/10 = -0.6, moved over 0.1 s.
            double move = -currentPoint.FullValue * numberLineController.GraduationStepZoomed / Math.Pow(10d, numberLineController.GradutationTenPower);
            numberLineController.MoveToPosition(move, 0.1f);
        }

        /// <summary>
        /// The early return stops each repeated call from restarting the bounce tween.
        /// </summary>
        void Show(bool show) {
            if (isShown == show) return;

            isShown = show;
            transform.DOKill(false);
            Vector3 toScale = show ? Vector3.one : defaultScale;
            transform.DOScale(toScale, 0.2f).SetEase(Ease.OutBounce);
        }
    }
}
