/*
 * Handles the status menu's two user actions: changing profile and showing a group's class code.
 * Changing profile quits the current profile session without waiting for it. Showing the class
 * code waits a quarter second and then lets the class-code dialog controller fetch and display the
 * group. After that, it hides the status menu and its waiting view.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.StatusMenu.Views;
using Ralvania.Profiles.Session;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class LoginAccessStatusMenuController : MonoBehaviour
    {
        [SerializeField] private LoginAccessStatusMenuView loginAccessStatusMenuView;
        [SerializeField] private ClassCodeDialogController classCodeDialogController;
        
        [Inject] private IProfileSessionManager profileSessionManager;

        private void Start()
        {
            loginAccessStatusMenuView.OnChangeProfile += ChangeProfile;
            loginAccessStatusMenuView.OnDisplayClassCode += DisplayClassCode;
        }

        private void OnDestroy()
        {
            loginAccessStatusMenuView.OnChangeProfile -= ChangeProfile;
            loginAccessStatusMenuView.OnDisplayClassCode -= DisplayClassCode;
        }

        private void ChangeProfile()
        {
            // Forget starts the quit without awaiting it, so this handler returns at once.
            profileSessionManager.GetCurrent().Quit().Forget();
        }

        /// <summary>
        /// Declared async void because it is an event handler, so the view does not wait for it.
        /// The status menu is passed to the dialog as its last view. The menu is hidden only after
        /// the dialog's fetch has finished or failed and the dialog is displayed.
        /// </summary>
        private async void DisplayClassCode(ProfileViewData.Group groupViewData)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(0.25));
            await classCodeDialogController.DisplayClassCode(groupViewData, loginAccessStatusMenuView);
            loginAccessStatusMenuView.SetVisible(false);
            loginAccessStatusMenuView.DisplayWaitingView(false);
        }
    }
}
