/*
 * Exception the login controller raises for overlapping logins, logout without a user, and wrapped
 * login or refresh failures.
 */
using System;

namespace VALROVIA.LoginAccess
{
    public class LoginAccessException : Exception
    {
        public LoginAccessException()
        {
        }

        public LoginAccessException(string message)
            : base(message)
        {
        }

        public LoginAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
