/*
 * Logs a "Quit Application" analytics event and then quits the app when the linked dialog's
 * validate (yes) button is pressed. The subscription is added in Start and removed in OnDestroy,
 * so the dialog must already be assigned when Start runs.
 */
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.Analytics;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class ApplicationQuitDialogController : MonoBehaviour
    {
        [SerializeField] private LoginAccessSimpleDialogView simpleDialogView;

        [global::Zenject.Inject] private IAnalytics analytics;
        
        public void Start()
        {
            simpleDialogView.OnValidate += OnValidated;
        }

        private void OnValidated()
        {
            analytics.LogEvent("Quit Application");
            Application.Quit();
        }

        public void OnDestroy()
        {
            simpleDialogView.OnValidate -= OnValidated;
        }
    }
}
