/*
 * Opens the privacy policy and the terms pages in the system browser when their buttons are
 * clicked. Both addresses are serialized fields, so they can be set in the inspector, and the
 * values here are their defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class TermsAndPrivacyController : MonoBehaviour
    {
        [SerializeField]
        private Button privacyPolicyButton;
        [SerializeField]
        private Button termsAndConditionsButton;
        
        [SerializeField]
        private string privacyPolicyUrl = "https://talrelin.com/privacy-policy";
        [SerializeField]
        private string termsAndConditionsUrl = "https://talrelin.com/terms-and-conditions";

        public void Start()
        {
            // Listeners are added in Start and removed in OnDestroy, so each button holds exactly
            // one of them for the object's lifetime.
            privacyPolicyButton.onClick.AddListener(OnPrivacyPolicyButtonClick);
            termsAndConditionsButton.onClick.AddListener(OnTermsAndConditionsButtonClick);
        }

        private void OnPrivacyPolicyButtonClick()
        {
            Application.OpenURL(privacyPolicyUrl);
        }

        private void OnTermsAndConditionsButtonClick()
        {
            Application.OpenURL(termsAndConditionsUrl);
        }

        public void OnDestroy()
        {
            privacyPolicyButton.onClick.RemoveListener(OnPrivacyPolicyButtonClick);
            termsAndConditionsButton.onClick.RemoveListener(OnTermsAndConditionsButtonClick);
        }
    }    
}
