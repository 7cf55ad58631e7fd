/*
 * Shows the amount currently in the vending machine on a TextMesh through a localized message,
 * starting at 0.
 */
using VALROVIA.Glocalization;
using UnityEngine;
using TalreLin.AccountServices.Localization;
using Zenject;

namespace TalreLin.School.Activities.VendingMoney2_Sandbox
{
    public class InfoVending : MonoBehaviour
    {
        [Inject]
        private LocaleManager localeManager;

        [SerializeField]
        private TextMesh m_Text;

        private void Start()
        {
            Refresh(0);
        }

        public void Refresh(float _value)
        {
            // The value and the current UI culture's currency symbol are passed as the message
            // arguments, in that order.
            string s = LegacyLocalizationManager.Get("Gym.Sandbox.Vending.InMachine", _value.ToString(), localeManager.CurrentLocaleUI.CultureInfo.NumberFormat.CurrencySymbol);
            m_Text.text = s;
        }

    }
}
