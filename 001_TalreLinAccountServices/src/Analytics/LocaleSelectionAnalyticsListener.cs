/*
 * Scene component that logs a "Select Locale" event with the chosen culture name each time the
 * assigned LocaleSelectionMenu reports a selection.
 */
using UnityEngine;

using Zenject;

using TalreLin.Analytics;

using VALROVIA.Glocalization;

namespace TalreLin.AccountServices.Analytics 
{
    public class LocaleSelectionAnalyticsListener : MonoBehaviour 
    {
        [Inject]
        private IAnalytics analytics;

        [SerializeField] private LocaleSelectionMenu localeSelectionMenu;

        void Start()
        {
            localeSelectionMenu.onLocaleSelected += OnLocaleSelected;
        }

        void OnDestroy() 
        {
            // Unsubscribing keeps the menu from calling into this component after it is destroyed.
            localeSelectionMenu.onLocaleSelected -= OnLocaleSelected;
        }

        void OnLocaleSelected(string cultureName) 
        {
            analytics.LogEvent("Select Locale", new System.Collections.Generic.Dictionary<string, object> {
                {"culture_name", cultureName}
            });
        }
    }
}
