/*
 * Formats the message with the profile as {0}, so "{0} not added" for a Profile reads "Profile(1,
 * a) not added".
 */
using System;

namespace Ralvania.Profiles
{
    public class ProfileException : Exception
    {
        public ProfileException(IProfile profile, string message) : base(string.Format(message, profile)) { }
        public ProfileException(IProfile profile, string message, Exception innerException) : base(string.Format(message, profile), innerException) { }
    }
}
