/*
 * Shows the button that opens the locale selection menu only when more than one locale is
 * available; this is checked once, at Start.
 */
using System.Linq;
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Localization {
    public class LocaleSelectionMenuActivator : MonoBehaviour
    {
        [Inject]
        private LocaleManager localeManager;
        [SerializeField]
        private LocaleSelectionMenuButton menuLauncher;
 
        private void Start()
        {
            RefreshActivation();
        }

        private void RefreshActivation()
        {
            menuLauncher.gameObject.SetActive(localeManager.AvailableLocales.Count() > 1);
        }
    }
}
