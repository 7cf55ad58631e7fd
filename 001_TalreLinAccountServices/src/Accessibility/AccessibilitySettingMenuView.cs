/*
 * Settings menu view that copies the accessibility manager's state into two toggles and a slider,
 * writes user changes back to the manager, and logs each toggle change to analytics. The reader
 * toggle depends on the main toggle. It can only be used while accessibility is on, and switching
 * accessibility off also switches the reader off.
 */
using System.Collections.Generic;
using TalreLin.Accessibility;
using TalreLin.Analytics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Accessibility
{
    public class AccessibilitySettingMenuView : View
    {
        [Inject]
        private AccessibilityManager accessibilityManager;

        [Inject]
        private IAnalytics analytics;

        [SerializeField]
        private Toggle accessibilityToggler;

        [SerializeField]
        private Toggle accessibilityReaderToggler;

        [SerializeField]
        private Slider speechRatioSlider;

        private void Start()
        {
            base.Start();

            // Initial values are copied before the listeners are attached, so these assignments
            // don't trigger the handlers or log analytics.
            accessibilityToggler.isOn = accessibilityManager.IsEnabled;
            accessibilityReaderToggler.interactable = accessibilityToggler.isOn;
            accessibilityReaderToggler.isOn = accessibilityManager.IsReaderEnabled;
            speechRatioSlider.value = accessibilityManager.SpeechRate;

            accessibilityToggler.onValueChanged.AddListener(OnAccessibilityToggle);
            accessibilityReaderToggler.onValueChanged.AddListener(OnAccessibilityReaderToggle);
            speechRatioSlider.onValueChanged.AddListener(OnSpeechRateSliderChanged);
        }


        private void OnDestroy()
        {
            accessibilityToggler.onValueChanged.RemoveAllListeners();
            speechRatioSlider.onValueChanged.RemoveAllListeners();
        }

        private void OnAccessibilityToggle(bool enable)
        {
            accessibilityManager.SetEnable(enable);

            accessibilityReaderToggler.interactable = enable;

            analytics.LogEvent("Toggle Accessibility Navigation", new Dictionary<string, object>() { { "enable", enable } });

            // Setting isOn to false fires OnAccessibilityReaderToggle, which logs the change and
            // also disables the reader in the manager.
            if (!enable)
            {
                accessibilityReaderToggler.isOn = false;
            }
        }

        private void OnAccessibilityReaderToggle(bool enable)
        {
            analytics.LogEvent("Toggle Accessibility Reader", new Dictionary<string, object>() { { "enable", enable } });
            accessibilityManager.IsReaderEnabled = enable;
        }

        private void OnSpeechRateSliderChanged(float value)
        {
            // Rounds the slider to a whole rate, so 1.6 becomes 2.
            accessibilityManager.SpeechRate = Mathf.RoundToInt(speechRatioSlider.value);
        }
    }
}
