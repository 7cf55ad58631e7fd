/*
 * Factory returning a new ProfileSynchronizerStub for each profile it is given.
 */
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileSynchronizerFactoryStub : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        public ISynchronizer<IProfile> Create(IProfile profile) => new ProfileSynchronizerStub(profile);
    }
}
