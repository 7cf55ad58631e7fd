/*
 * Sends queued activity reports whenever the logged-in user changes. Each change starts a
 * fire-and-forget task that checks or refreshes the login session and then asks
 * ActivityReportManager to send its queue. Errors are only logged as warnings.
 */
using Cysharp.Threading.Tasks;
using TalreLin.School.Profiles;
using System;
using System.Threading;
using UnityEngine;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.School.Reports
{
    public class ActivityReportSynchronizer : IInitializable, IDisposable
    {
        [Inject] private readonly ILoginAccessController loginAccessController;
        [Inject] private readonly ActivityReportManager activityReportManager;

        public void Initialize()
        {
            loginAccessController.OnCurrentUserChanged += OnCurrentUserChanged;
        }

        public void Dispose()
        {
            loginAccessController.OnCurrentUserChanged -= OnCurrentUserChanged;
            sessionCancellation?.Cancel();
            sessionCancellation?.Dispose();
        }

        private void OnCurrentUserChanged(object _parameter)
        {
            // Forget runs the task without awaiting it, so rapid user changes can start several
            // synchronizations that overlap.
            SynchronizeAsync().Forget();
        }

        private readonly CancellationTokenSource sessionCancellation = new CancellationTokenSource();
        private async UniTaskVoid SynchronizeAsync()
        {
            try
            {
                await loginAccessController.CheckOrRefreshSession();
                // The queue is sent only when the session check completes without throwing.
                activityReportManager.SendQueue();
            }
            catch (Exception exception)
            {
                Debug.LogWarning("Something went wrong, ignoring: " + exception.Message);
            }
        }
    }
}
