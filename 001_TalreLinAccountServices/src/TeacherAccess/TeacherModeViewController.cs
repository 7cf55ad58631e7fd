/*
 * Runs the teacher code prompt: RequestAccess shows the code view, waits for the correct code, and
 * completes normally on success or with cancellation otherwise. Only one prompt runs at a time,
 * and its token source is kept in a field so a newer request or the Space key can cancel it.
 */
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.TeacherAccess.Views;
using System;
using System.Threading;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherModeViewController : IInitializable, IDisposable, ITickable
    {
        [Inject] private TeacherMode teacherMode;
        [Inject] private TeacherCodeView teacherCodeView;

        private TeacherAccessContext context;
        private CancellationTokenSource cancellationTokenSource;

        public void Initialize()
        {
        }

        public void Dispose()
        {
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
        }

        public void Tick()
        {
            if (Input.GetKeyDown(KeyCode.Space) && cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
        }

        public void StartContext(TeacherAccessContext context)
        {
            this.context = context;
        }

        public void StopContext(TeacherAccessContext context)
        {
            if (this.context == context)
            {
                this.context = null;
            }
        }

        public async UniTask RequestAccess(CancellationToken cancellationToken = default)
        {
            // Being in teacher mode already counts as success, and no prompt is shown.
            if (teacherMode.Active)
            {
                return;
            }

            // Cancels any earlier prompt before this one takes over the shared field. The new
            // source is linked, so the caller's token also ends the wait.
            cancellationTokenSource?.Cancel();
            var source = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cancellationTokenSource = source;

            teacherCodeView.Clear();
            await teacherCodeView.SetVisibleAsync(true).ToUniTask(teacherCodeView);
            try
            {
                await UniTask.WaitUntil(() => !teacherCodeView.Visible || teacherMode.CheckCode(teacherCodeView.Code) || (Application.isEditor && Input.GetKeyUp(KeyCode.Space)), cancellationToken: source.Token);
                if (teacherMode.CheckCode(teacherCodeView.Code))
                {
                    await teacherCodeView.SetVisibleAsync(false).ToUniTask(teacherCodeView);
                    return;
                }
                // Reached when the view was closed or the wait ended without the right code, so
                // callers see a refusal as a cancellation.
                throw new OperationCanceledException();
            }
            finally
            {
                source.Dispose();
                // A newer request may already have replaced the field, so it is only cleared if it
                // still points to this source.
                if (cancellationTokenSource == source)
                {
                    cancellationTokenSource = null;
                }
            }
        }
    }
}
