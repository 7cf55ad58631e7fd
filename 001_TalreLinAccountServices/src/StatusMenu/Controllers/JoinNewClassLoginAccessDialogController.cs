/*
 * Subscribes to a simple login-access dialog's validate event in Start and unsubscribes in
 * OnDestroy. The handler only writes an error-level log entry.
 */
using UnityEngine;
using TalreLin.AccountServices.StatusMenu.Views;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class JoinNewClassLoginAccessDialogController : MonoBehaviour
    {
        [SerializeField] private LoginAccessSimpleDialogView simpleDialogView;

        public void Start()
        {
            simpleDialogView.OnValidate += OnValidated;
        }

        private void OnValidated()
        {
            Debug.LogError("OnValidated");
        }

        public void OnDestroy()
        {
            simpleDialogView.OnValidate -= OnValidated;
        }
    }
}
