using System;

namespace VALROVIA.LoginAccess
{
    /// <summary>
    /// Raised when there is no session to work on, e.g. a refresh with nobody logged in.
    /// </summary>
    public class LoginException : Exception
    {
        public LoginException(string message)
            : base(message)
        {
        }
    }
}
