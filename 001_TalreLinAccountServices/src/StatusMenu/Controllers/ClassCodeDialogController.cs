/*
 * Shows the class-code dialog for a group after first trying to refresh that group's data from the
 * backend within three seconds. On success, the fetched group info is cast into view data. On any
 * exception, the caller's view data is shown unchanged, after a short pause and a log line that
 * tells a timeout from other errors. The screen's last view is set before the screen is displayed.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.StatusMenu.Views;
using UnityEngine;
using VALROVIA.Backend.UserBackend;
using Zenject;

namespace TalreLin.AccountServices.StatusMenu.Controllers
{
    public class ClassCodeDialogController : ScreenController<ClassCodeDialogView>
    {
        [Inject] private IGroupService groupService;

        public async UniTask DisplayClassCode(ProfileViewData.Group groupViewData, valrovia.ViewSystem.View lastView = null)
        {
            CancellationTokenSource timeoutToken = new CancellationTokenSource();
            // The fetch is limited to 3000 ms through the token passed to GetGroupInfo.
            timeoutToken.CancelAfter(3000);
            
            try
            {
                GroupInfo group = await groupService.GetGroupInfo(groupViewData.id, timeoutToken.Token);
                groupViewData = (ProfileViewData.Group)group;
            }
            catch (Exception e)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(0.25));
                // The token's state decides which message is logged. Either way, execution
                // continues and displays the original groupViewData.
                if (timeoutToken.IsCancellationRequested)
                {
                    Debug.Log("Timeout -> using local groupViewData");
                }
                else
                {
                    Debug.Log("Backend error -> using local groupViewData");
                }
            }

            // Assigned before Display so the last view is already in place when the screen is
            // shown.
            Screen.LastView = lastView;
            Screen.Display(groupViewData);
        }
    }
}
