/*
 * Contract for sending a report message, with optional cancellation and progress reporting.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading;

namespace TalreLin.Diagnostics.Reports
{
    public interface IDiagnosticsReporter
    {
        UniTask Report(string message, CancellationToken cancellationToken = default, IProgress<float> progress = null);
    }
}
