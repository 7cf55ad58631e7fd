/*
 * Guard for IAuthenticable objects that throws CannotAuthenticateException while their
 * authenticator reports CanAuthenticate as false.
 */
namespace VALROVIA.Backend.Authenticator
{
    public static class AuthenticableExtension
    {
        public static void CheckAuthenticationPossible(this IAuthenticable authenticable)
        {
            // A null Authenticator fails here with a NullReferenceException instead.
            if (!authenticable.Authenticator.CanAuthenticate)
            {
                throw new CannotAuthenticateException("The authenticator cannot authenticate yet");
            }
        }
    }
}
