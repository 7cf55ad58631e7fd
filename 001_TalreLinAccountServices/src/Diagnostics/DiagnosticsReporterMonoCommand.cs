/*
 * Lets a Unity UI event send a diagnostics report, optionally behind an access check. Send either
 * sends at once or first awaits TeacherModeViewController.RequestAccess with a token tied to this
 * object's destruction. In that case it sends only if the wait was not cancelled. The report
 * message names the scene this object belongs to.
 */
using System.Threading;
using UnityEngine;
using Zenject;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.TeacherAccess;

namespace TalreLin.AccountServices.Diagnostics
{
    public class DiagnosticsReporterMonoCommand : MonoBehaviour
    {
        [SerializeField]
        private bool accessControl;

        [Inject]
        private DiagnosticsReporterViewController diagnosticsReporterViewController;
        [Inject]
        private TeacherModeViewController teacherModeViewController;

        public void Send()
        {
            if (accessControl)
            {
                // The task is not awaited, so Send returns before access is decided and callers
                // cannot wait for the report.
                RequestAccessAsync();
                return;
            }

            SendInternal();
        }

        private async UniTask RequestAccessAsync()
        {
            var cancellationToken = this.GetCancellationTokenOnDestroy();
            // SuppressCancellationThrow turns a cancellation, including one caused by destroying
            // this object, into a true result instead of an exception.
            var isCancelled = await teacherModeViewController.RequestAccess(cancellationToken).SuppressCancellationThrow();

            if (!isCancelled)
            {
                // only send the report if the user passed the access control
                SendInternal();
            }
        }

        private void SendInternal()
        {
            // Forget starts the report without awaiting it. This path passes true where the deep
            // link path passes false.
            diagnosticsReporterViewController.SendReport($"Sent from {gameObject.scene.name}", true, default(CancellationToken)).Forget();
        }
    }
}
