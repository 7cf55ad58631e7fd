/*
 * Raised when a profile's state cannot be written; it names the profile, and
 * ProfileStateCloudSynchronizer looks for it as a failure's inner cause before retrying
 * resolution.
 */
using System;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    public class ProfileStateSynchronizationException : Exception
    {
        public IProfile Profile { get; }

        public ProfileStateSynchronizationException(IProfile profile, string message) : base(message)
        {
            this.Profile = profile;
        }

        public ProfileStateSynchronizationException(IProfile profile, string message, Exception innerException) : base(message, innerException)
        {
            this.Profile = profile;
        }
    }
}
