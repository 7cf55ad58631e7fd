/*
 * Joins a class from a code typed into the screen. When the view raises OnJoin, the controller
 * waits briefly and then resolves the code. Student first-access users join directly by code.
 * Other users look up their groups by code and then add the current profile to the group found.
 * The resulting group is added to the profile unless it is already there. Each failure shows a
 * dialog chosen by error type and then resets the view so the user can try again.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Utilities;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using VALROVIA.Backend;
using VALROVIA.Glocalization;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public class JoinClassMenuController : ScreenController<JoinClassMenuView>
    {
        [Inject]
        VALROVIA.Backend.UserBackend.IGroupService groupService;

        [Inject]
        Ralvania.Profiles.IProfileManager profileManager;

        [Inject]
        private IUserDialogManager userDialog;

        /// <summary>
        /// Both messages are read from localization on each access, not cached.
        /// </summary>
        private string InvalidCodeMessage => localizationManager.Get<string>("TalreLin.ErrorMessage.InvalidClassCode");
        private string ClassCodeMessage => localizationManager.Get<string>("TalreLin.ClassCodeMenu.ClassCodeMessage");

        [Inject]
        private LocalizationManager localizationManager;

        [Inject]
        private IUserTypeManager userTypeManager;

        private void Start()
        {
            Screen.OnJoin += OnJoin;
        }

        private void OnDestroy()
        {
            Screen.OnJoin -= OnJoin;
        }

        /// <summary>
        /// Waits a quarter second before validation. ClassCodeValidation catches its own exceptions
        /// and shows the dialogs.
        /// </summary>
        private async void OnJoin(string classCode)
        {
            await UniTask.Delay(TimeSpan.FromSeconds(0.25));
            await ClassCodeValidation(classCode);
        }

        private async UniTask ClassCodeValidation(string classCode)
        {
            try
            {
                var profile = profileManager.Current;
                VALROVIA.Backend.UserBackend.GroupInfo groupInfo;
                if (userTypeManager.UserType == UserType.StudentTokenFirstAccess)
                {
                    // A null group from JoinGroup is treated like an unknown code and goes to the
                    // invalid-code dialog.
                    groupInfo = await groupService.JoinGroup(classCode, this.GetCancellationTokenOnDestroy());
                    if (groupInfo == null)
                    {
                        throw new InvalidClassCodeException(classCode);
                    }
                }
                else
                {
                    var groups = await groupService.GetGroupsInfo(this.GetCancellationTokenOnDestroy());
                    // The match uses ordinal, case-sensitive string equality, and the first
                    // matching group wins.
                    var targetGroup = groups.FirstOrDefault(g => g.Code == classCode);
                    if (targetGroup == null)
                    {
                        throw new InvalidClassCodeException(classCode);
                    }
                    // Every backend call uses the destroy token, so destroying the component
                    // cancels pending requests.
                    groupInfo = await groupService.AddStudentToGroup(profile.Id, targetGroup.Id, this.GetCancellationTokenOnDestroy());
                }

                // The cast converts the backend group to view data so it can be compared with the
                // profile's existing groups.
                var groupViewData = (Profiles.Views.ProfileViewData.Group)groupInfo;
                // Joining a group the profile already has completes the screen without changing or
                // saving the profile.
                if (profile.GetGroupViewDatas().Any(g => g.Equals(groupViewData)))
                {
                    UnityEngine.Debug.Log("Is already a member of this group");
                    Complete();
                    return;
                }

                // Only the id, name and code are copied into the new group entry.
                profile.AddGroup(new VALROVIA.Backend.UserBackend.GroupInfo()
                {
                    Id = groupViewData.id,
                    Name = groupViewData.name,
                    Code = groupViewData.code
                });

                profileManager.Update(profile);
                Complete();
            }
            catch (Exception e)
            {
                // The && is evaluated before the ||, so this branch covers either a not-found
                // BackendException or an InvalidClassCodeException.
                if (e is BackendException httpEx && httpEx.StatusCode == HttpStatusCode.NotFound || e is InvalidClassCodeException)
                {
                    // SuppressCancellationThrow stops the destroy token from throwing here, so
                    // ReInitializeView still runs after the dialog.
                    await userDialog.RequestChoice(ClassCodeMessage, $"{InvalidCodeMessage} : {classCode}", LoginAccessControllerExtensions.TryAgain)
                        .ToUniTask(false, this.GetCancellationTokenOnDestroy())
                        .SuppressCancellationThrow();
                }
                else if (e is BackendNetworkException)
                {
                    // Network failures get an Ok button instead of Try again.
                    await userDialog.RequestChoice(ClassCodeMessage, LoginAccessControllerExtensions.NoConnexion_Message, LoginAccessControllerExtensions.Ok)
                        .ToUniTask(false, this.GetCancellationTokenOnDestroy())
                        .SuppressCancellationThrow();
                }
                else
                {
                    await userDialog.RequestChoice(ClassCodeMessage, LoginAccessControllerExtensions.SomethingWrong_Message, LoginAccessControllerExtensions.TryAgain)
                        .ToUniTask(false, this.GetCancellationTokenOnDestroy())
                        .SuppressCancellationThrow();
                    // Only unexpected errors are logged, and only after the dialog closes.
                    UnityEngine.Debug.LogException(new System.Exception("Unexpected exception", e));
                }
                // Runs after every failure branch to reset the entry view.
                Screen.ReInitializeView();
            }
        }

        /// <summary>
        /// The exception message is the rejected code itself.
        /// </summary>
        private class InvalidClassCodeException : System.Exception
        {
            public InvalidClassCodeException(string classCode) : base(classCode) { }
            public InvalidClassCodeException(string classCode, System.Exception inner) : base(classCode, inner) { }
        }
    }
}
