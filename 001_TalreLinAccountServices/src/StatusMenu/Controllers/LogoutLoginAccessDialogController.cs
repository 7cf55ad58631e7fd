/*
 * Starts the logout flow each time a simple login-access dialog becomes visible. The login-access
 * controller receives the dialog view, the user-dialog manager and a token that is cancelled when
 * this object is destroyed. The returned task is not awaited.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.UserDialog;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class LogoutLoginAccessDialogController : MonoBehaviour
    {
        [SerializeField] private LoginAccessSimpleDialogView simpleDialogView;
        [Inject] private VALROVIA.LoginAccess.ILoginAccessController loginAccessController;
        [Inject] private IUserDialogManager userDialog;
        private CancellationTokenSource selfCancellation;

        private void Start()
        {
            simpleDialogView.OnVisibleChange += OnVisibleChange;
        }
        
        private void OnDestroy()
        {
            simpleDialogView.OnVisibleChange -= OnVisibleChange;
        }
        
        private void OnVisibleChange(valrovia.ViewSystem.IView view)
        {
            // Only a change to visible starts logout. A change to hidden does nothing.
            if (view.Visible)
            {
                // Runs again on every show. The destroy token lets a logout that is still in
                // progress be cancelled when this component's object is destroyed.
                loginAccessController.LogoutWithUserDialog(simpleDialogView, userDialog, 1, true,
                    gameObject.GetCancellationTokenOnDestroy());
            }
        }
    }
}
