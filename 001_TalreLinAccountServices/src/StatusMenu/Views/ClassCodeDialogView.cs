/*
 * Shows a dialog with a group's class code and a localized message naming the group, then hides
 * itself when either of two buttons is clicked. Display makes the view visible before filling it
 * through Refresh. The close button only hides the dialog, while the overlay button also shows the
 * view stored in LastView again. Both paths raise OnClose after hiding. Start and OnDestroy add
 * and remove the two click listeners as a pair.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.Utilities.InputCodeComponent.Scripts;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    public class ClassCodeDialogView : View
    {
        /// <summary>
        /// Raised after the dialog has hidden itself, from either the close or the overlay button.
        /// </summary>
        public event System.Action OnClose;

        [SerializeField]
        private Text dialogMessage;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button overlayButton;

        [SerializeField]
        private CodeDisplayerView codeDisplayerView;

        /// <summary>
        /// View shown again when the overlay is clicked; left untouched when it is null.
        /// </summary>
        public View LastView { get; set; }

        public void Display(ProfileViewData.Group groupViewData)
        {
            SetVisible(true);
            Refresh(groupViewData);
        }

        private void Refresh(ProfileViewData.Group groupViewData)
        {
            //Fit code
            codeDisplayerView.Initialize(string.IsNullOrWhiteSpace(groupViewData.code) ? "NULL" : groupViewData.code);

            //Fill text
            dialogMessage.text = LegacyLocalizationManager.Get("TalreLin.StatusMenu.ClassCodeDisplayMessage", groupViewData.name);
        }

        /// <summary>
        /// Unlike the overlay path, this does not show LastView again.
        /// </summary>
        private void OnCloseButtonClick()
        {
            SetVisible(false);
            OnClose?.Invoke();
        }

        private void OnOverlayButtonClick()
        {
            SetVisible(false);
            if (LastView != null)
            {
                LastView.SetVisible(true);
            }
            OnClose?.Invoke();
        }

        public override void Start()
        {
            base.Start();
            // Listeners are added in Start and removed in OnDestroy, so each button holds at most
            // one copy of each handler for this view's lifetime.
            closeButton.onClick.AddListener(OnCloseButtonClick);
            overlayButton.onClick.AddListener(OnOverlayButtonClick);
        }

        private void OnDestroy()
        {
            closeButton.onClick.RemoveListener(OnCloseButtonClick);
            overlayButton.onClick.RemoveListener(OnOverlayButtonClick);
        }
    }
}
