/*
 * Contract for authenticating requests through a mutable header dictionary, with a CanAuthenticate
 * readiness flag.
 */
using System.Collections.Generic;

namespace VALROVIA.Backend.Authenticator
{
    public interface IAuthenticator
    {
        bool CanAuthenticate { get; }
        void AuthenticateRequestHeaders(Dictionary<string, string> headers);
    }
}
