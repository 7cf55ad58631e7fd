/*
 * Hooks a simple login-access dialog's validate and hesitate events to handlers that only write an
 * error-level log entry naming the event. Handlers are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using TalreLin.AccountServices.StatusMenu.Views;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class ChangeClassLoginAccessDialogController : MonoBehaviour
    {
        [SerializeField] private LoginAccessSimpleDialogView simpleDialogView;

        public void Start()
        {
            simpleDialogView.OnValidate += OnValidated;
            simpleDialogView.OnHesitate += OnHesitated;
        }

        private void OnValidated()
        {
            Debug.LogError("OnValidated");
        }

        private void OnHesitated()
        {
            Debug.LogError("OnHesitated");
        }

        /// <summary>
        /// Removes the same two handlers that Start added, so the view keeps no reference to this
        /// destroyed component.
        /// </summary>
        public void OnDestroy()
        {
            simpleDialogView.OnValidate -= OnValidated;
            simpleDialogView.OnHesitate -= OnHesitated;
        }
    }
}
