/*
 * Exceptions raised by the diagnostics reporter, carrying the response code of the failed request.
 * The network subclass lets callers tell connection failures apart, while still catching both
 * through the base type.
 */
using System;

namespace TalreLin.Diagnostics.Reports
{
    public class DiagnosticsReporterException : Exception
    {
        /// <summary>
        /// Copied from the failed request's response code, kept as a long to match UnityWebRequest.
        /// </summary>
        public long StatusCode { get; }

        public DiagnosticsReporterException(long statusCode, string message)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public DiagnosticsReporterException(long statusCode, string message, Exception innerException)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }
    }

    public class DiagnosticsReporterNetworkException : DiagnosticsReporterException
    {
        public DiagnosticsReporterNetworkException(long statusCode, string message)
            : base(statusCode, message)
        {
        }

        public DiagnosticsReporterNetworkException(long statusCode, string message, Exception innerException)
            : base(statusCode, message, innerException)
        {
        }
    }
}
