/*
 * Opens the class management web page when the user validates a simple login-access dialog. An
 * analytics event is logged first. The handler is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using TalreLin.AccountServices.StatusMenu.Views;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class GoToClassManagementLoginAccessDialogController : MonoBehaviour
    {
        [SerializeField] private LoginAccessSimpleDialogView simpleDialogView;
        [Inject] private AccountServices.Backend.BackendSettings backendSettings;
        [Inject] private TalreLin.Analytics.IAnalytics analytics;

        public void Start()
        {
            simpleDialogView.OnValidate += OnValidated;
        }

        private void OnValidated()
        {
            analytics.LogEvent("Open Class Management");
            // The URL is the injected backend host with /classes appended directly. The host
            // string is used exactly as configured.
            Application.OpenURL($"{backendSettings.host}/classes");
        }

        public void OnDestroy()
        {
            simpleDialogView.OnValidate -= OnValidated;
        }
    }
}
