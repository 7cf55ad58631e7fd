// Stands in for Unity's obsolete WWW (used by UniRx's ObservableWWW), handing on to the stand-in UnityWebRequest, and for
// AssetBundle and Hash128 that it names. No asset bundles exist here: assetBundle is always null.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;
        readonly UnityWebRequestAsyncOperation m_Operation;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_Request = postData == null
                ? new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null)
                : new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            if (headers != null) foreach (var kv in headers) m_Request.SetRequestHeader(kv.Key, kv.Value);
            m_Operation = m_Request.SendWebRequest();
        }

        /// <summary>
        /// Version, hash and crc are ignored and nothing is cached, so each call starts a plain
        /// download, unlike Unity, which serves asset bundles from its cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) => new WWW(url);
        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
        public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);

        public string url { get; }
        public bool isDone => m_Operation.isDone;
        public float progress => m_Operation.progress;
        /// <summary>
        /// Only 0 or 1 here; Unity reports partial upload progress.
        /// </summary>
        public float uploadProgress => m_Operation.isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? m_Request.error : null;
        public string text => isDone ? m_Request.downloadHandler?.text ?? "" : "";
        public byte[] bytes => isDone ? m_Request.downloadHandler?.data ?? new byte[0] : new byte[0];
        public int bytesDownloaded => bytes.Length;
        public Dictionary<string, string> responseHeaders => m_Request.GetResponseHeaders() ?? new Dictionary<string, string>();
        public AssetBundle assetBundle => null;
        /// <summary>
        /// Each read returns a new blank 1x1 texture that ignores the downloaded bytes, where Unity
        /// decodes the body as a PNG or JPG image.
        /// </summary>
        public Texture2D texture => new Texture2D(1, 1);
        public void Dispose() => m_Request.Dispose();
    }

    public partial class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    [Serializable]
    public partial struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong m_U64_0, m_U64_1;
        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_U64_0 = ((ulong)u32_1 << 32) | u32_0; m_U64_1 = ((ulong)u32_3 << 32) | u32_2; }
        public bool isValid => m_U64_0 != 0 || m_U64_1 != 0;
        public static Hash128 Parse(string hashString)
        {
            var s = (hashString ?? "").PadRight(32, '0');
            return new Hash128(Convert.ToUInt32(s.Substring(0, 8), 16), Convert.ToUInt32(s.Substring(8, 8), 16), Convert.ToUInt32(s.Substring(16, 8), 16), Convert.ToUInt32(s.Substring(24, 8), 16));
        }
        public override string ToString() => ((uint)m_U64_0).ToString("x8") + ((uint)(m_U64_0 >> 32)).ToString("x8") + ((uint)m_U64_1).ToString("x8") + ((uint)(m_U64_1 >> 32)).ToString("x8");
        public bool Equals(Hash128 o) => m_U64_0 == o.m_U64_0 && m_U64_1 == o.m_U64_1;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => m_U64_0.GetHashCode() ^ m_U64_1.GetHashCode();
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
    }
}
