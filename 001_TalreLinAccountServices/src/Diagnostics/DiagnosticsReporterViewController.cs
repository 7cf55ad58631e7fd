/*
 * Drives the user-facing flow for sending a diagnostics report: an optional yes/no confirmation,
 * the upload through the reporter, then a success or error dialog. Every step runs under a token
 * linked to both the caller and a source owned by the controller, so Dispose cancels pending
 * dialogs and uploads. Subscribers to OnSendDiagnosticReport are told after a report is sent.
 * Network failures and other reporter failures get different messages, and no error dialog appears
 * once the controller is disposed.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.Diagnostics.Reports;
using UniRx;
using static TalreLin.AccountServices.Localization.LegacyLocalizationManager;

namespace TalreLin.AccountServices.Diagnostics
{
    public class DiagnosticsReporterViewController : IDisposable
    {
        /// <summary>
        /// Each access calls Get again, so the texts follow whatever localization is current at
        /// that moment.
        /// </summary>
        private static string NoConnexion_Message => Get("TalreLin.Dialog.NoConnexion.Message");
        private static string SomethingWrong_Message => Get("TalreLin.Dialog.SomethingWrong.Message");
        private static string Yes => Get("TalreLin.Yes");
        private static string No => Get("TalreLin.No");
        private static string Ok => Get("TalreLin.Ok");
        private static string SendBug => Get("TalreLin.DiagnosticsReporter.ButtonTitle");
        private static string SendBugQuestion => Get("TalreLin.DiagnosticsReporter.PopupTitle");
        private static string SendBugConfirmation => Get("TalreLin.DiagnosticsReporter.Confirm");

        /// <summary>
        /// Owned by this controller and canceled in Dispose; every SendReport links it in, so
        /// disposal stops work still in flight.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource = new();

        private readonly IDiagnosticsReporter diagnosticsReporter;
        private readonly IUserDialogManager userDialogManager;

        /// <summary>
        /// Called only after the reporter finished without throwing.
        /// </summary>
        public Action OnSendDiagnosticReport;

        public DiagnosticsReporterViewController(
            IDiagnosticsReporter diagnosticsReporter,
            IUserDialogManager userDialogManager
        )
        {
            this.diagnosticsReporter = diagnosticsReporter;
            this.userDialogManager = userDialogManager;
        }

        public async UniTask SendReport(
            string message,
            bool confirmation = true,
            CancellationToken cancellationToken = default
        )
        {
            // Fires when either the caller's token or Dispose cancels.
            var linkedCancellation = CancellationTokenSource
                .CreateLinkedTokenSource(cancellationToken, cancellationTokenSource.Token)
                .Token;

            try
            {
                if (confirmation)
                {
                    (bool isCanceled, bool accepted) = await userDialogManager
                        .RequestChoice(SendBug, SendBugQuestion, Yes, No)
                        .ToUniTask(cancellationToken: linkedCancellation)
                        .SuppressCancellationThrow();

                    // A canceled dialog or a "No" answer returns quietly without sending anything.
                    if (isCanceled || !accepted)
                    {
                        return;
                    }
                }

                await diagnosticsReporter.Report(message, linkedCancellation);
                // Not awaited, so the event below fires right after the dialog is requested. It
                // uses only the caller's token, so Dispose does not close it.
                userDialogManager
                    .RequestChoice(SendBug, SendBugConfirmation, Ok)
                    .ToUniTask(cancellationToken: cancellationToken)
                    .SuppressCancellationThrow();

                OnSendDiagnosticReport?.Invoke();
            }
            catch (DiagnosticsReporterNetworkException)
            {
                // Once Dispose has run, the failure is dropped silently instead of opening a
                // dialog.
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    await userDialogManager
                        .RequestChoice(SendBug, NoConnexion_Message, Ok)
                        .ToUniTask(cancellationToken: linkedCancellation)
                        .SuppressCancellationThrow();
                }
            }
            catch (DiagnosticsReporterException)
            {
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    await userDialogManager
                        .RequestChoice(SendBug, SomethingWrong_Message, Ok)
                        .ToUniTask(cancellationToken: linkedCancellation)
                        .SuppressCancellationThrow();
                }
            }
        }

        /// <summary>
        /// Cancel comes before Dispose so awaiting operations see the cancellation.
        /// </summary>
        public void Dispose()
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
    }
}
