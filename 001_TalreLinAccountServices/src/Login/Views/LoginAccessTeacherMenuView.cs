using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Teacher login screen: a login button, and a cancel button shown while a login runs.
    /// </summary>
    public class LoginAccessTeacherMenuView : View
    {
        [SerializeField] private Button loginButton;
        [SerializeField] private Button cancelButton;

        public event Action onLoginClicked;
        public event Action onCancelClicked;

        public override void Start()
        {
            base.Start();
            loginButton.onClick.AddListener(OnLoginClicked);
            cancelButton.onClick.AddListener(OnCancelClicked);
        }

        /// <summary>
        /// Offers the login button once the session check has failed.
        /// </summary>
        public void StartLogin()
        {
            loginButton.interactable = true;
            cancelButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Back to the login button after a failed login.
        /// </summary>
        public void HandleError()
        {
            StartLogin();
        }

        private void OnLoginClicked()
        {
            loginButton.interactable = false;
            cancelButton.gameObject.SetActive(true);
            onLoginClicked?.Invoke();
        }

        private void OnCancelClicked()
        {
            StartLogin();
            onCancelClicked?.Invoke();
        }

        public void OnDestroy()
        {
            loginButton.onClick.RemoveListener(OnLoginClicked);
            cancelButton.onClick.RemoveListener(OnCancelClicked);
        }
    }
}
