/*
 * Keeps the greeting text in step with the profile and shows a spinner while the request raised by
 * the button is handled. Setting Profile re-translates at once. Start translates once, hooks
 * visibility to the animator's Bounce trigger and adds the button listener, and OnDestroy removes
 * both hooks. Outside code calls Refresh to hide the spinner again.
 */
using System;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Onboarding screen that greets the profile by name and raises OnGoToTalreLinAccount when its
    /// button is pressed.
    /// </summary>
    public class UnconventionalOnboardingMenuView : View, IProfileView
    {
        [SerializeField]
        [InjectOptional]
        private ProfileViewData profile;

        [SerializeField]
        private Text onboardingMessage;

        [SerializeField]
        private Button goToTalreLinAccountButton;

        [SerializeField]
        private View spinner;

        [SerializeField]
        private Animator noomAnimator;

        public event Action OnGoToTalreLinAccount;

        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                TranslateUI();
            }
        }

        private void OnTalreLinAccountButtonClicked()
        {
            // The spinner is shown before the event is raised and stays visible until Refresh is
            // called.
            spinner.SetVisible(true);
            OnGoToTalreLinAccount?.Invoke();
        }

        public override void Start()
        {
            base.Start();

            TranslateUI();

            base.OnVisibleChange += OnVisibleChange;

            goToTalreLinAccountButton.onClick.AddListener(OnTalreLinAccountButtonClicked);
        }

        private void OnVisibleChange(IView view)
        {
            if (view.Visible)
            {
                noomAnimator.SetTrigger("Bounce");
            }
        }

        public void OnDestroy()
        {
            base.OnVisibleChange -= OnVisibleChange;
            goToTalreLinAccountButton.onClick.RemoveListener(OnTalreLinAccountButtonClicked);
        }

        public void Refresh()
        {
            spinner.SetVisible(false);
        }

        private void TranslateUI()
        {
            // Profile must be set before Start, whether by injection, serialization or the setter,
            // because its name is read here.
            onboardingMessage.text = Localization.LegacyLocalizationManager.Get("TalreLin.UnconventionalOnboardingMenu.Message", profile.name);
        }
    }
}
