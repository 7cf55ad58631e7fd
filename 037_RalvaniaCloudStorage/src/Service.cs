/*
 * Serves as a base for HTTP-backed storage services built on UnityWebRequest. Subclasses supply
 * the storage version path segment and the headers. BuildRequest composes the URL and applies
 * those headers and a timeout. SendRequest then awaits the request and turns Unity failures into
 * the library's backend or network exceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using UnityEngine.Networking;

namespace Ralvania.CloudStorage
{
    public abstract class Service
    {
        protected string baseUrl;
        protected int timeout;

        public string Uri { get => baseUrl; protected set => baseUrl = value; }
        public int Timeout { get => timeout; protected set => timeout = value; }

        public abstract string StorageVersion { get; }
        
        protected abstract IEnumerable<KeyValuePair<string, string>> GetHeaders();

        protected Service(string uri, int timeout)
        {
            this.baseUrl = uri;
            this.timeout = timeout;
        }

        protected UnityWebRequest BuildRequest(string endpoint, string method, int timeout)
        {
            // Only trailing slashes on the base URL are trimmed. Base "api/", version "v1" and
            // endpoint "files/a" give "api/v1/files/a", while an endpoint starting with "/" would
            // produce a double slash.
            var request = new UnityWebRequest(
                string.Join("/", baseUrl.TrimEnd('/'), StorageVersion, endpoint), 
                method);
            
            foreach (var header in GetHeaders())
                request.SetRequestHeader(header.Key, header.Value);

            // The timeout argument is used here, not the timeout field. UnityWebRequest counts it
            // in seconds.
            request.timeout = timeout;

            return request;
        }

        protected async UniTask SendRequest(UnityWebRequest request, IProgress<float> progress = null,
            CancellationToken cancellationToken = default)
        {
            try
            {
                await request.SendWebRequest().ToUniTask(progress, cancellationToken: cancellationToken);
            }
            catch (global::Cysharp.Threading.Tasks.UnityWebRequestException e)
            {
                var isBackendError = false;
                var isNetworkError = false;

                // Protocol and data-processing errors carry a server response, so they become
                // backend exceptions with the status code. A connection error becomes a network
                // exception, and any other result is rethrown.
                isBackendError = e.Result == UnityWebRequest.Result.ProtocolError ||
                                 e.Result == UnityWebRequest.Result.DataProcessingError;
                isNetworkError = e.Result == UnityWebRequest.Result.ConnectionError;

                if (isBackendError)
                    throw e.ParseBackendException();

                if (isNetworkError)
                    throw new CloudStorageNetworkException(e.Message, e);

                throw e;
            }
        }
    }
}
