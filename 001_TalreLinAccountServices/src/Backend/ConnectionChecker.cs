/*
 * Tests whether the configured endpoint can be reached by sending an HTTP HEAD request and reading
 * how it fails.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace TalreLin.AccountServices.Backend
{
    public class ConnectionChecker : IConnectionChecker
    {
        [Serializable]
        public class Settings
        {
            public string endpoint;
        }

        private readonly Settings settings;

        public ConnectionChecker(Settings settings)
        {
            this.settings = settings;
        }

        public string Endpoint => settings.endpoint;

        /// <summary>
        /// Any answer from the server counts as reachable: a 404 or 500 raises a protocol error,
        /// which still returns true, and only a connection error returns false. Cancellation is not
        /// caught and propagates to the caller.
        /// </summary>
        public async UniTask<bool> Ping(CancellationToken cancellationToken)
        {
            var webRequest = new UnityWebRequest(settings.endpoint, UnityWebRequest.kHttpVerbHEAD);
            try
            {
                await webRequest.SendWebRequest().ToUniTask(cancellationToken: cancellationToken);
                return true;
            }
            catch (UnityWebRequestException e)
            {
                return e.Result != UnityWebRequest.Result.ConnectionError;
            }
        }
    }
}
