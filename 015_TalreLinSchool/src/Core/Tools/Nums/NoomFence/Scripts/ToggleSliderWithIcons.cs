/*
 * Shows a two-sided toggle slider's state through two icons: the active side is fully opaque and
 * the other fades to transparentAlpha. Optional buttons set the slider to their side. Listeners
 * are added in Start and removed in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.NoomFence.Scripts
{
    public class ToggleSliderWithIcons : MonoBehaviour
    {
        [SerializeField]
        private ToggleSliderSnap slider;
        [SerializeField]
        private CanvasGroup leftIcon;
        [SerializeField]
        private CanvasGroup rightIcon;
        [SerializeField]
        private Button leftButton;
        [SerializeField]
        private Button rightButton;


        [SerializeField]
        private float tweenDuration = 0.5f;
        [SerializeField]
        private float transparentAlpha = 0.65f;


        private void Start()
        {
            slider.OnToggle.AddListener(OnSliderToggled);
            // Matches the icons to the slider's state at start.
            OnSliderToggled(slider.IsOn);

            // The buttons are optional, and either may be left unassigned.
            if(leftButton != null)
            {
                leftButton.onClick.AddListener(OnLeftButtonClick);
            }

            if (rightButton != null)
            {
                rightButton.onClick.AddListener(OnRightButtonClick);
            }
        }


        /// <summary>
        /// isOn true means the right side is active: the right icon fades to 1 and the left to
        /// transparentAlpha, each over tweenDuration.
        /// </summary>
        private void OnSliderToggled(bool isOn)
        {
            leftIcon.DOFade(isOn ? transparentAlpha : 1f, tweenDuration);
            rightIcon.DOFade(isOn ? 1f : transparentAlpha, tweenDuration);
        }

        private void OnLeftButtonClick()
        {
            slider.IsOn = false;
        }

        private void OnRightButtonClick()
        {
            slider.IsOn = true;
        }


        private void OnDestroy()
        {
            slider.OnToggle.RemoveListener(OnSliderToggled);

            if (leftButton != null)
            {
                leftButton.onClick.RemoveListener(OnLeftButtonClick);
            }

            if (rightButton != null)
            {
                rightButton.onClick.RemoveListener(OnRightButtonClick);
            }
        }
    }
}
