/*
 * Exception for refusing a second authentication. It adds no members beyond the four standard
 * constructors, and the parameterless one passes a fixed default message.
 */
using System;
using System.Runtime.Serialization;

namespace VALROVIA.Backend.Authenticator
{
    [Serializable]
    public class AlreadyAuthenticatedException : Exception
    {
        public AlreadyAuthenticatedException() : this("Aldready authenticated, will not authenticate again"){}
        public AlreadyAuthenticatedException(string message) : base(message) { }
        public AlreadyAuthenticatedException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Lets the runtime rebuild the exception during deserialization.
        /// </summary>
        protected AlreadyAuthenticatedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }

    }
}
