/*
 * Wraps a UI Button and raises its clicks as a plain C# onClick event. The listener is added in
 * Start and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    public class LoginAccessButton : View
    {
        [SerializeField] private Button button;

        public event Action onClick;

        public override void Start()
        {
            base.Start();

            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // A click with no subscribers does nothing.
            onClick?.Invoke();
        }

        public void OnDestroy()
        {
            button.onClick.RemoveListener(OnClick);
        }
    }
}
