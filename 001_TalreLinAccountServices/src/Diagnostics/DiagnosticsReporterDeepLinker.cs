/*
 * Lets a deep link start a diagnostics report: any URI that contains "diagnostics" triggers
 * SendReport on the view controller.
 */
using System.Threading;

namespace TalreLin.AccountServices.Diagnostics
{
    public class DiagnosticsReporterDeepLinker : IDeepLinkListener
    {
        private readonly DiagnosticsReporterViewController diagnosticReporter;

        public DiagnosticsReporterDeepLinker(DiagnosticsReporterViewController diagnosticReporter)
        {
            this.diagnosticReporter = diagnosticReporter;
        }

        public void OnDeepLinkActivated(string uri)
        {
            // This is a case-sensitive substring match anywhere in the URI, so it can also hit a
            // path segment or a query value.
            if (uri.Contains("diagnostics"))
            {
                diagnosticReporter.SendReport("Send report from deep link", false, default(CancellationToken));
            }
        }
    }
}
