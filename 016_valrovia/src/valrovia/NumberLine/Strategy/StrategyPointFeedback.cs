/*
 * Shows a strategy point's value label with a leader line and optional control UI, fading them
 * through CanvasGroups. Awake starts everything hidden and non-clickable. The value can be masked
 * with hideValueSymbol. The component also switches between the plain validate button and the
 * spline validate button.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace VALROVIA.NumberLine.Strategy
{
    [RequireComponent(typeof(CanvasGroup))]
    public class StrategyPointFeedback : MonoBehaviour, IStrategyPointFeedback
    {
        CanvasGroup canvasGroup;

        [SerializeField]
        Text text;

        [SerializeField]
        LineRenderer line;

        [SerializeField]
        CanvasGroup controlUI;

        bool isVisible;
        public bool IsVisible {
            get { return isVisible; }
        }

        public bool isValueHide { get; private set; }

        [SerializeField]
        string hideValueSymbol = "?";

        [SerializeField]
        StrategyPointValidateButton validateButton;

        [SerializeField]
        StrategyPointValidateSplineButton validateSplineButton;

        string nowValue;

        void Awake() {
            canvasGroup = GetComponent<CanvasGroup>();
            canvasGroup.alpha = controlUI.alpha = 0;
            canvasGroup.blocksRaycasts = line.enabled = controlUI.blocksRaycasts = false;
            HideValue(isValueHide);
            validateSplineButton.SetText(hideValueSymbol);
        }

        /// <summary>
        /// Only stores the flag. The label keeps its text until the next DisplayValue applies it.
        /// </summary>
        public void HideValue(bool hide)
        {
            isValueHide = hide;
        }

        public virtual void DisplayValue(string _value)
        {
            nowValue = _value;
            text.text = isValueHide ? hideValueSymbol : _value;
            // The button's SetText is ignored while that button is inactive, so an inactive button
            // keeps its old text.
            validateButton.SetText(isValueHide ? hideValueSymbol : nowValue);
            RefreshLine();
        }

        public virtual void SetColor(Color _color)
        {
            text.color = _color;
        }

        public void SetVisible(bool _value)
        {
            if (isVisible == _value) return;
            isVisible = _value;
            // Raycast blocking switches at once while the alpha fades over 0.15 s.
            canvasGroup.DOFade(isVisible ? 1 : 0, 0.15f);
            canvasGroup.blocksRaycasts = IsVisible;
            RefreshLine();
        }

        /// <summary>
        /// The line is drawn only while the feedback is visible and the label has text.
        /// </summary>
        private void RefreshLine()
        {
            if (isVisible)
            {
                line.enabled = !string.IsNullOrEmpty(text.text);
                return;
            }
            line.enabled = false;
        }

        public void ShowControlUI(bool show)
        {
            controlUI.DOFade(show ? 1 : 0, 0.15f);
            controlUI.blocksRaycasts = show;
        }

        /// <summary>
        /// Exactly one of the two validate buttons is active after this call.
        /// </summary>
        public void SetValidateButtonActive(bool activeSpline)
        {
            validateSplineButton.SetActive(activeSpline);
            validateButton.SetActive(!activeSpline);
        }
    }
}
