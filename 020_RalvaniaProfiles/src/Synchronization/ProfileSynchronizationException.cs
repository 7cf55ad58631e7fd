/*
 * Synchronization failure tied to a profile; it passes the wrapped exception's state and the
 * exception itself to the base constructor.
 */
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileSynchronizationException : SynchronizationException
    {
        public IProfile Profile { get; }

        public ProfileSynchronizationException(IProfile profile, SynchronizationException exception) : base(exception.State, exception)
        {
            Profile = profile;
        }
    }
}
