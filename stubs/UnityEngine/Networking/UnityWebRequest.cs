// Stands in for Unity's UnityEngine.Networking (UnityWebRequest, its async operation, upload/download handlers) and
// WWWForm, handing on to HttpClient. The request runs on the thread pool; its operation completes on the main thread
// during a frame (EarlyUpdate), where responseCode, headers, error, result and the download handler's data are set.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_ResponseHeaders;
        CancellationTokenSource m_Abort;
        UnityWebRequestAsyncOperation m_Operation;
        bool m_Sent;

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri.AbsoluteUri, method) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }
        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(uri.AbsoluteUri, method, downloadHandler, uploadHandler) { }

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.AbsoluteUri; }
        public string method { get; set; }
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        /// <summary>
        /// redirectLimit, useHttpContinue and chunkedTransfer are stored but never read here.
        /// Redirects follow HttpClientHandler's own limit, while Unity stops following redirects
        /// after redirectLimit.
        /// </summary>
        public int redirectLimit { get; set; } = 32;
        public bool useHttpContinue { get; set; } = true;
        public bool chunkedTransfer { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// This handler is never consulted when sending, so ValidateCertificate is never called and
        /// HttpClient's default certificate check applies. Unity calls the handler to accept or
        /// reject the server certificate.
        /// </summary>
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public bool isModifiable => !m_Sent;
        [Obsolete] public bool isNetworkError => result == Result.ConnectionError;
        [Obsolete] public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// Here progress stays at 0 while in flight and becomes 1 once done, with no values in
        /// between; Unity reports partial progress as bytes move.
        /// </summary>
        public float downloadProgress => isDone ? 1f : m_Sent ? 0f : -1f;
        public float uploadProgress => isDone ? 1f : m_Sent ? 0f : -1f;
        public ulong downloadedBytes { get; private set; }
        public ulong uploadedBytes { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.AbsoluteUri);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Delete(Uri uri) => Delete(uri.AbsoluteUri);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Head(Uri uri) => Head(uri.AbsoluteUri);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(Uri uri, byte[] bodyData) => Put(uri.AbsoluteUri, bodyData);
        public static UnityWebRequest Put(Uri uri, string bodyData) => Put(uri.AbsoluteUri, bodyData);
        /// <summary>Like Unity: the string is sent URL-escaped as application/x-www-form-urlencoded.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var bytes = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(bytes) { contentType = "application/x-www-form-urlencoded" });
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            // The content type is always form-urlencoded here. Unity takes it from the form's
            // headers, so a multipart form gets its multipart type and boundary there but not in
            // this stub.
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData?.data) { contentType = "application/x-www-form-urlencoded" });
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            if (formFields != null) foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }
        public static UnityWebRequest Post(Uri uri, string postData) => Post(uri.AbsoluteUri, postData);
        public static UnityWebRequest Post(Uri uri, WWWForm formData) => Post(uri.AbsoluteUri, formData);
        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        /// <summary>
        /// In both overloads that take an Encoding, the argument is ignored and UTF-8 escaping is
        /// used, unlike Unity, which escapes with the given encoding.
        /// </summary>
        public static string EscapeURL(string s, Encoding e) => EscapeURL(s);
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        public static string UnEscapeURL(string s, Encoding e) => UnEscapeURL(s);

        public void SetRequestHeader(string name, string value)
        {
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            m_RequestHeaders[name] = value;
        }
        public string GetRequestHeader(string name) => m_RequestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders == null ? null : new Dictionary<string, string>(m_ResponseHeaders, StringComparer.OrdinalIgnoreCase);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent");
            m_Sent = true;
            m_Abort = new CancellationTokenSource();
            var task = Execute(m_Abort.Token);
            m_Operation = new UnityWebRequestAsyncOperation(this, task);
            return m_Operation;
        }
        [Obsolete] public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort() { try { m_Abort?.Cancel(); } catch (ObjectDisposedException) { } }

        sealed class Outcome
        {
            public long Code; public byte[] Body; public Dictionary<string, string> Headers; public string Error; public Result Result;
        }

        Task<Outcome> Execute(CancellationToken abort)
        {
            var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            var upload = uploadHandler?.data;
            if (upload != null)
            {
                msg.Content = new ByteArrayContent(upload);
                var ct = uploadHandler.contentType ?? GetRequestHeader("Content-Type") ?? "application/octet-stream";
                if (MediaTypeHeaderValue.TryParse(ct, out var mt)) msg.Content.Headers.ContentType = mt;
                else msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
            }
            foreach (var kv in m_RequestHeaders)
            {
                if (kv.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && msg.Content != null)
                {
                    msg.Content.Headers.Remove("Content-Type");
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", kv.Value);
                }
                else if (!msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) msg.Content?.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            }
            var seconds = timeout;
            uploadedBytes = (ulong)(upload?.Length ?? 0);
            return Task.Run(async () =>
            {
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(abort))
                {
                    if (seconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(seconds));
                    try
                    {
                        using (var resp = await s_Client.SendAsync(msg, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
                        {
                            var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (var h in resp.Headers.Concat(resp.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                            var code = (long)resp.StatusCode;
                            return new Outcome
                            {
                                Code = code, Body = body, Headers = headers,
                                Result = code >= 400 ? Result.ProtocolError : Result.Success,
                                Error = code >= 400 ? $"HTTP/1.1 {code} {resp.ReasonPhrase}" : null,
                            };
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        return new Outcome { Result = Result.ConnectionError, Error = abort.IsCancellationRequested ? "Request aborted" : "Request timeout" };
                    }
                    catch (HttpRequestException e)
                    {
                        return new Outcome { Result = Result.ConnectionError, Error = e.InnerException is System.Net.Sockets.SocketException ? "Cannot connect to destination host" : e.Message };
                    }
                    catch (Exception e)
                    {
                        return new Outcome { Result = Result.ConnectionError, Error = e.Message };
                    }
                }
            });
        }

        /// <summary>Called on the main thread by the operation once the HTTP call has finished.</summary>
        void Complete(Task<Outcome> task)
        {
            var o = task.Result;
            responseCode = o.Code;
            m_ResponseHeaders = o.Headers;
            error = o.Error;
            result = o.Result;
            if (o.Body != null)
            {
                downloadedBytes = (ulong)o.Body.Length;
                if (downloadHandler != null)
                {
                    // The whole body reaches the handler in one ReceiveData call once the response
                    // has been read, while Unity passes it in chunks as it downloads.
                    try { downloadHandler.Receive(o.Body); }
                    catch (Exception e) { result = Result.DataProcessingError; error = e.Message; }
                }
            }
            isDone = true;
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
            m_Abort?.Dispose();
            m_Abort = null;
        }

        internal void CompleteFrom(Task t) => Complete((Task<Outcome>)t);
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task m_Task;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request, Task task) : base(false)
        {
            webRequest = request;
            m_Task = task;
            StandIn.Engine.AddOperation(this);
        }
        public UnityWebRequest webRequest { get; }
        internal override bool TryComplete()
        {
            if (!m_Task.IsCompleted) return false;
            webRequest.CompleteFrom(m_Task);
            return true;
        }
    }

    public partial class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; }
        /// <summary>
        /// Fixed at 1 in this stub, before and during sending; Unity's upload handler reports how
        /// much of the body has been sent.
        /// </summary>
        public float progress => 1f;
        public virtual void Dispose() { }
    }

    public sealed partial class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; contentType = "application/octet-stream"; }
    }

    public partial class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        public bool isDone { get; private set; }
        public string error { get; protected set; }
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => m_Data;
        protected virtual string GetText() { var d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        protected virtual bool ReceiveData(byte[] data, int dataLength) { m_Data = data; return true; }
        protected virtual void CompleteContent() { }
        internal void Receive(byte[] body) { ReceiveData(body, body.Length); CompleteContent(); isDone = true; }
        public virtual void Dispose() { }
    }

    public sealed partial class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public sealed partial class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;
        public DownloadHandlerFile(string path) { m_Path = path; }
        /// <summary>
        /// append is ignored, so ReceiveData below overwrites the file; Unity appends to an
        /// existing file when it is true.
        /// </summary>
        public DownloadHandlerFile(string path, bool append) { m_Path = path; removeFileOnAbort = false; }
        public bool removeFileOnAbort { get; set; }
        protected override bool ReceiveData(byte[] data, int dataLength) { Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_Path))); File.WriteAllBytes(m_Path, data); return true; }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
    }

    public partial class CertificateHandler : IDisposable
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        public virtual void Dispose() { }
    }
}

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public WWWForm() { }
        public void AddField(string fieldName, string value) => m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public Dictionary<string, string> headers => IsMultipart ? MultipartHeaders : new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
        public byte[] data => IsMultipart ? MultipartData() : Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Networking.UnityWebRequest.EscapeURL(f.Key) + "=" + Networking.UnityWebRequest.EscapeURL(f.Value))));
    }
}
