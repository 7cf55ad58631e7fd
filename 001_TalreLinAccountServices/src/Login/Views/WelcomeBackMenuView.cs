/*
 * Shows a welcome-back message and wrong-user button text for the current profile. Both are
 * rewritten whenever the profile is set, the view becomes visible or the locale changes. Start
 * wires the button listener, the visibility hook and the locale handler registration, and
 * OnDestroy removes the same three. Clicking the wrong-user button only raises OnWrongUserClick.
 */
using System;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Login.Views
{
    public class WelcomeBackMenuView : View, IProfileView, ILocaleHandler
    {
        [SerializeField]
        private ProfileAvatarView profileAvatarView;

        public ProfileAvatarView ProfileAvatarView => profileAvatarView;

        [SerializeField]
        private Button wrongUserButton;

        [SerializeField]
        private Text wrongUserButtonText;

        [SerializeField]
        private Text welcomeBackMessage;

        public event Action OnWrongUserClick;

        private void OnWrongUserButtonClicked()
        {
            OnWrongUserClick?.Invoke();
        }

        [SerializeField]
        [InjectOptional]
        private ProfileViewData profile;

        [Inject]
        private LocaleManager localeManager;

        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                TranslateUI(this);
            }
        }

        public override void Start()
        {
            base.Start();
            wrongUserButton.onClick.AddListener(OnWrongUserButtonClicked);
            OnVisibleChange += TranslateUI;
            localeManager.RegisterLocaleHandler(this);
            TranslateUI(this);
        }

        public void OnDestroy()
        {
            wrongUserButton.onClick.RemoveListener(OnWrongUserButtonClicked);
            OnVisibleChange -= TranslateUI;
            localeManager.UnregisterLocaleHandler(this);
        }

        private void TranslateUI(IView view)
        {
            // Text is written only while the view is visible. A change made while it is hidden is
            // picked up by the OnVisibleChange hook when the view is shown again.
            if (!view.Visible)
            {
                return;
            }

            welcomeBackMessage.text = LegacyLocalizationManager.Get("TalreLin.WelcomeBackMenu.WelcomeBackMessage", profile.name);
            wrongUserButtonText.text = LegacyLocalizationManager.Get("TalreLin.WelcomeBackMenu.WrongUserButton", profile.name);
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            // Neither locale argument is used; the strings are looked up again through
            // LegacyLocalizationManager.
            TranslateUI(this);
        }
    }
}
