/*
 * SAS provider client that, on every request, merges the base class's request headers with the
 * authorization headers supplied by an assignable IAuthenticator.
 */
using System.Collections.Generic;
using Ralvania.CloudStorage.SasProvider;
using VALROVIA.Backend.Authenticator;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableSasProviderService : SasProviderService, IAuthenticableSasProviderService
    {
        public IAuthenticator Authenticator { get; set; }

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        
        public AuthenticableSasProviderService(string uri, int timeout) : base(uri, timeout)
        {
        }
        
        protected override IEnumerable<KeyValuePair<string, string>> GetHeaders()
        {
            // The dictionary is cleared and refilled on each call so that no headers linger from
            // an earlier request. Base headers are copied first and the authenticator adds its own
            // afterwards. Because Dictionary.Add is used, a key that appears in both sets makes
            // the call throw.
            headers.Clear();
            foreach (var header in base.GetHeaders())
            {
                headers.Add(header.Key, header.Value);
            }
            
            Authenticator.AuthenticateRequestHeaders(headers);
            return headers;
        }
    }
}
