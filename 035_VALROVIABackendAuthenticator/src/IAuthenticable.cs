/*
 * Lets a type expose a replaceable authenticator, which CheckAuthenticationPossible inspects.
 */
namespace VALROVIA.Backend.Authenticator
{
    public interface IAuthenticable
    {
        IAuthenticator Authenticator { get; set; }
    }
}
