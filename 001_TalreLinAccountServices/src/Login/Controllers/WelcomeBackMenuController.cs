/*
 * Completes the welcome back screen shortly after the shown profile is launched, or cancels and
 * hides the screen when the user says it is the wrong user.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.AccountServices.Login.Views;

namespace TalreLin.AccountServices.Login.Controllers
{

    public class WelcomeBackMenuController : ScreenController<WelcomeBackMenuView>
    {
        private void Start()
        {
            Screen.OnWrongUserClick += OnWrongUserSelected;
            Screen.ProfileAvatarView.onLaunched += OnProfileLaunched;
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        private async void OnProfileLaunched(ProfileViewData profileViewData)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(0.3));
            Complete();
        }

        private void OnWrongUserSelected()
        {
            // Unlike a launch, a wrong-user click never calls Complete; it cancels the token
            // source and clears complete before hiding the screen.
            cancellationTokenSource.Cancel();
            complete = false;
            screen.SetVisible(false);
        }

        private void RemoveListeners()
        {
            Screen.ProfileAvatarView.onLaunched -= OnProfileLaunched;
            Screen.OnWrongUserClick -= OnWrongUserSelected;
        }
    }

}
