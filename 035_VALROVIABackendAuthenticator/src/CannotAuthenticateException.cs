/*
 * Exception thrown by CheckAuthenticationPossible when the authenticator is not ready. Like
 * AlreadyAuthenticatedException, it adds only the four standard constructors.
 */
using System;
using System.Runtime.Serialization;

namespace VALROVIA.Backend.Authenticator
{
    [Serializable]
    public class CannotAuthenticateException : Exception
    {
        /// <summary>
        /// The parameterless form supplies a generic default message.
        /// </summary>
        public CannotAuthenticateException() : this("Cannot authenticate now"){}
        public CannotAuthenticateException(string message) : base(message) { }
        public CannotAuthenticateException(string message, Exception inner) : base(message, inner) { }
        protected CannotAuthenticateException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }

    }
}
