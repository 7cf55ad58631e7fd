/*
 * Answers authorization token requests from a fixed list of user id and token pairs. The list can
 * be filled in the Unity inspector or replaced in code through Entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using VALROVIA.Backend;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.UserBackend;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    [System.Serializable]
    public class ExternalAuthorizationProviderStub : IExternalAuthorizationProviderService
    {
        [System.Serializable]
        public class Entry
        {
            public string userId;
            public string authToken;
        }
        
        /// <summary>
        /// Serialized so that the inspector can fill it; it stays null until it is serialized or
        /// assigned.
        /// </summary>
        [SerializeField]
        private List<Entry> entries;

        public IEnumerable<Entry> Entries
        {
            get => entries;
            set
            {
                // Creates the list on first assignment and otherwise replaces its contents in
                // place, so anyone holding the list sees the new entries.
                entries = entries ?? new List<Entry>();
                entries.Clear();
                entries.AddRange(value);
            }
        }


        public UniTask<string> GetAuthorizationToken(string userId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Takes the first entry whose userId matches exactly, so later duplicates are ignored.
            // An unknown id gives a faulted task carrying a NotFound BackendException rather than
            // throwing synchronously.
            var entry = entries.FirstOrDefault(e => e.userId == userId);
            return entry != null ? 
                UniTask.FromResult(entry.authToken) : 
                UniTask.FromException<string>(new BackendException(HttpStatusCode.NotFound, $"UserId {userId} is not known"));
        }
        
        public IAuthenticator Authenticator { get; set; }
    }
}
