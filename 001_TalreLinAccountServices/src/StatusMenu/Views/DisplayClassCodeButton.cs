/*
 * Button behaviour that opens the class-code dialog for the group held by a GroupView. A click
 * starts an async sequence that shows a waiting view, pauses briefly, and waits for the dialog
 * controller to display the group's code. The controller also receives the classes list view.
 * After that call finishes, the list and the waiting view are both hidden.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.StatusMenu.Controllers;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.StatusMenu.Views
{
    public class DisplayClassCodeButton : MonoBehaviour
    {
        [SerializeField]
        private GroupView groupView;
        [SerializeField]
        private ClassCodeDialogController classCodeDialogController;
        [SerializeField]
        private Button displayClassCodeButton;
        [SerializeField]
        private View classesListView;
        [SerializeField]
        private View waitingView;

        private void OnDisplayClassCodeButtonClicked()
        {
            // Forget starts the task without awaiting it, so the click handler returns at once and
            // a second click can start a parallel request.
            RequestClassCodeAsync().Forget();
        }

        private async UniTask RequestClassCodeAsync()
        {
            waitingView.SetVisible(true);
            // The waiting view stays up for at least 0.25 seconds before the dialog is requested.
            await UniTask.Delay(TimeSpan.FromSeconds(0.25));
            await classCodeDialogController.DisplayClassCode(groupView.GroupViewData, classesListView);
            // The list is hidden only after the controller's task completes, so it stays visible
            // behind the waiting view until then.
            classesListView.SetVisible(false);
            waitingView.SetVisible(false);
        }

        private void Start()
        {
            displayClassCodeButton.onClick.AddListener(OnDisplayClassCodeButtonClicked);
        }

        private void OnDestroy()
        {
            displayClassCodeButton.onClick.RemoveListener(OnDisplayClassCodeButtonClicked);
        }
    }
}
