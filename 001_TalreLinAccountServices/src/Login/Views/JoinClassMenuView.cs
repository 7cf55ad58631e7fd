using System;
using TalreLin.AccountServices.Utilities.InputCodeComponent.Scripts;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Class-code screen: a validated code from the code boxes is sent through OnJoin.
    /// </summary>
    public class JoinClassMenuView : View
    {
        [SerializeField] private CodeInputView codeInputView;

        public event Action<string> OnJoin;

        public override void Start()
        {
            base.Start();
            codeInputView.OnValidateInputCode += OnValidateInputCode;
        }

        private void OnValidateInputCode(string code)
        {
            OnJoin?.Invoke(code);
        }

        /// <summary>
        /// Empties the code boxes after a code was refused.
        /// </summary>
        public void ReInitializeView()
        {
            codeInputView.Reinitialize();
        }

        public void OnDestroy()
        {
            codeInputView.OnValidateInputCode -= OnValidateInputCode;
        }
    }
}
