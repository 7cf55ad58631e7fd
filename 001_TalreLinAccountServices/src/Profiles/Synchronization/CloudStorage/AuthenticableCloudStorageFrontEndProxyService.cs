/*
 * Adds authorization headers to requests made by the front-end proxy cloud storage client. The
 * headers come from an IAuthenticator that is assigned after construction.
 */
using System.Collections.Generic;
using Ralvania.CloudStorage.FrontEndProxy;
using VALROVIA.Backend.Authenticator;

namespace TalreLin.AccountServices.Profiles.Synchronization.CloudStorage
{
    public class AuthenticableCloudStorageFrontEndProxyService : CloudStorageFrontEndProxyServiceBase, IAuthenticableCloudStorageService
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        
        public AuthenticableCloudStorageFrontEndProxyService(string uri, int timeout = 20) : base(uri, timeout)
        {
        }
        
        protected override IEnumerable<KeyValuePair<string,string>> GetHeaders()
        {
            // The same dictionary is reused on every call, so it is cleared first to drop headers
            // from the previous request. Authenticator must be assigned before the first request.
            headers.Clear();
            Authenticator.AuthenticateRequestHeaders(headers);
            return headers;
        }

        public IAuthenticator Authenticator { get; set; }
    }
}
