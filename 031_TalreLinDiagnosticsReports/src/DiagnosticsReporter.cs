/*
 * Sends a diagnostic report as one multipart form POST to the configured endpoint. The builder's
 * archive goes in the "File" part, alongside the caller's message and every metadata pair as form
 * fields. Authorization headers are added only when an authenticator is set and able to
 * authenticate. UnityWebRequest failures are translated by ParseBackendException into the
 * reporter's own exception types.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.Networking;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.Diagnostics.Reports
{
    public class DiagnosticsReporter : IAuthenticable, IDiagnosticsReporter
    {
        private readonly Settings settings;
        private readonly IDiagnosticReportBuilder reportBuilder;

        [Serializable]
        public class Settings
        {
            public string endPoint = "https://diagnostics.example";
        }

        public IAuthenticator Authenticator { get; set; }

        public DiagnosticsReporter(Settings settings, IDiagnosticReportBuilder reportBuilder)
        {
            this.settings = settings;
            this.reportBuilder = reportBuilder;
        }

        /// <summary>
        /// Builds a fresh dictionary each call and lets the authenticator fill it. Authenticator
        /// must be non-null, which Report checks before calling.
        /// </summary>
        protected virtual Dictionary<string, string> AuthorizationHeaders()
        {
            var authorizationHeaders = new Dictionary<string, string>();
            Authenticator.AuthenticateRequestHeaders(authorizationHeaders);
            return authorizationHeaders;
        }

        public async UniTask Report(string message, CancellationToken cancellationToken = default, IProgress<float> progress = null)
        {
            // Zipping runs synchronously before the first await, so the caller's thread is blocked
            // while the archive is built.
            var (data, dataFileName) = reportBuilder.GetData();

            var UWR = new UnityWebRequest(settings.endPoint, UnityWebRequest.kHttpVerbPOST);
            var formdata = new UnityEngine.WWWForm();
            formdata.AddBinaryData("File", data, dataFileName);
            formdata.AddField("message", message);
            foreach (var metadata in reportBuilder.GetMetadata())
            {
                formdata.AddField(metadata.Key, metadata.Value);
            }
            // Without a usable authenticator the report is still sent, just with no authorization
            // headers.
            if (Authenticator != null && Authenticator.CanAuthenticate)
                foreach (var authorizationHeader in AuthorizationHeaders())
                    UWR.SetRequestHeader(authorizationHeader.Key, authorizationHeader.Value);

            // WWWForm.data is the encoded multipart body. It is sent raw, so the content type must
            // come from the form's own headers below.
            UWR.uploadHandler = new UploadHandlerRaw(formdata.data);
            UWR.downloadHandler = new DownloadHandlerBuffer();

            // These headers carry the multipart boundary, which has to match the body, or the
            // server can't split the fields.
            foreach (var entry in formdata.headers)
            {
                UWR.SetRequestHeader(entry.Key, entry.Value);
            }

            try
            {
                // ToUniTask throws UnityWebRequestException when the request does not succeed.
                // Progress and cancellation are forwarded to the request.
                await UWR.SendWebRequest().ToUniTask(progress: progress, cancellationToken: cancellationToken);
            }
            catch (UnityWebRequestException webRequestException)
            {
                throw ParseBackendException(webRequestException);
            }
        }

        /// <summary>
        /// Protocol and data-processing errors become a DiagnosticsReporterException with the
        /// response code. Connection errors become the network subclass, with "Network Error: "
        /// prefixed to the message. Any other result hands back the original exception unchanged.
        /// </summary>
        public static Exception ParseBackendException(UnityWebRequestException webRequestException)
        {
            var isHttpError = webRequestException.Result == UnityWebRequest.Result.ProtocolError || webRequestException.Result == UnityWebRequest.Result.DataProcessingError;
            var isNetworkError = webRequestException.Result == UnityWebRequest.Result.ConnectionError;

            if (isHttpError)
            {
                return new DiagnosticsReporterException(webRequestException.ResponseCode, webRequestException.Message, webRequestException);
            }
            else if (isNetworkError)
            {
                return new DiagnosticsReporterNetworkException(webRequestException.ResponseCode, "Network Error: " + webRequestException.Message, webRequestException);
            }
            else
            {
                return webRequestException;
            }
        }

    }
}
