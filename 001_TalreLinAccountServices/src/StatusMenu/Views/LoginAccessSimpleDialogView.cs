/*
 * A localized dialog with yes, no, maybe and close buttons, plus an optional overlay that acts
 * like close, each raising its own event. No, close and overlay hide the dialog before raising
 * their event; yes and maybe leave visibility to the subscribers. The message is translated from a
 * key with the profile's name as argument. It is rebuilt on Start, whenever Profile is set, and
 * whenever the locale manager reports a new locale. State switches between an interactive layout
 * and a waiting layout that shows a spinner.
 */
using System;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    using VALROVIA.Glocalization;

    public class LoginAccessSimpleDialogView : View, IProfileView, ILocaleHandler
    {
        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                // Setting the profile re-translates at once, so the message always shows the
                // current profile's name.
                profile = value;

                TranslateUI();
            }
        }

        /// <summary>
        /// Looked up in TranslateUI, with Profile.name passed as the argument to the translated
        /// text.
        /// </summary>
        [SerializeField] private string dialogMessageTranslationKey = "TalreLin.StatusMenu.ChangeClassDialogMessage";

        [Inject] private LocaleManager localeManager;

        /// <summary>
        /// Filled from the container when a binding exists, otherwise kept from the inspector.
        /// </summary>
        [SerializeField, InjectOptional] private ProfileViewData profile;
        [SerializeField] private Text dialogMessage;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button overlayButton;
        [SerializeField] private Button yesButton;
        [SerializeField] private Button noButton;
        [SerializeField] private Button maybeButton;
        [SerializeField] private View spinner;

        public ViewState State
        {
            get => viewState;
            set
            {
                viewState = value;
                // Waiting shows the spinner and hides close, no and yes. The maybe and overlay
                // buttons are not touched in either state.
                spinner.SetVisible(viewState == ViewState.Waiting);
                closeButton.gameObject.SetActive(viewState == ViewState.Interactive);
                noButton.gameObject.SetActive(viewState == ViewState.Interactive);
                yesButton.gameObject.SetActive(viewState == ViewState.Interactive);
            }
        }

        public event Action OnValidate;
        public event Action OnClose;
        public event Action OnCancel;
        public event Action OnHesitate;

        public enum ViewState { Interactive, Waiting}
        
        [SerializeField]
        private ViewState viewState;

        public override void Start()
        {
            base.Start();

            TranslateUI();

            closeButton.onClick.AddListener(OnCloseButtonClick);
            yesButton.onClick.AddListener(OnValidateButtonClick);
            noButton.onClick.AddListener(OnCancelButtonClick);
            maybeButton.onClick.AddListener(OnMaybeButtonClick);
            // The overlay button may be left unassigned. When present it closes the dialog like
            // the close button.
            overlayButton?.onClick.AddListener(OnCloseButtonClick);

            // Registration makes OnLocaleSet run on later locale changes. It is undone in
            // OnDestroy.
            localeManager.RegisterLocaleHandler(this);
        }

        private void OnValidateButtonClick()
        {
            OnValidate?.Invoke();
        }

        private void OnMaybeButtonClick()
        {
            OnHesitate?.Invoke();
        }

        private void OnCancelButtonClick()
        {
            // Hides first, so handlers of OnCancel see the dialog already hidden.
            SetVisible(false);
            OnCancel?.Invoke();
        }

        private void OnCloseButtonClick()
        {
            SetVisible(false);
            OnClose?.Invoke();
        }

        protected virtual void TranslateUI()
        {
            // Uses Unity's object truth test, which skips translation when no message label is
            // assigned.
            if (dialogMessage)
            {
                dialogMessage.text = LegacyLocalizationManager.Get(dialogMessageTranslationKey, Profile.name);
            }
        }

        private void OnDestroy()
        {
            closeButton.onClick.RemoveListener(OnCloseButtonClick);
            yesButton.onClick.RemoveListener(OnValidateButtonClick);
            noButton.onClick.RemoveListener(OnCancelButtonClick);
            maybeButton.onClick.RemoveListener(OnMaybeButtonClick);
            overlayButton?.onClick.RemoveListener(OnCloseButtonClick);
            localeManager.UnregisterLocaleHandler(this);
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            TranslateUI();
        }
    }
}
