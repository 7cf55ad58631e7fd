using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// The user badge of the status menu: the logged-in user's name, a login explanation shown
    /// while logged out, and a status icon. A click on it raises onActioned.
    /// </summary>
    public class LoginAccessUserView : View
    {
        [SerializeField] private LoginAccessStatusView status;
        [SerializeField] private Text userName;
        [SerializeField] private GameObject explanation;
        [SerializeField] private Button button;

        public event Action onActioned;

        public LoginAccessStatusView Status => status;

        public string UserName
        {
            get => userName.text;
            set => userName.text = value;
        }

        public bool ExplanationEnabled
        {
            get => explanation.activeSelf;
            set => explanation.SetActive(value);
        }

        public override void Start()
        {
            base.Start();
            button.onClick.AddListener(OnActioned);
        }

        private void OnActioned()
        {
            onActioned?.Invoke();
        }

        public void OnDestroy()
        {
            button.onClick.RemoveListener(OnActioned);
        }
    }
}
