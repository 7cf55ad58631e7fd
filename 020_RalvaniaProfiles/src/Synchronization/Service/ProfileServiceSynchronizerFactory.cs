/*
 * Builds a ProfileServiceSynchronizer for a given profile. One profile service is shared by every
 * synchronizer it makes, and the trigger and debug-settings factories are called once per Create.
 */
using System.Collections.Generic;
using Ralvania.Profiles.Service;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.Service
{
    public class ProfileServiceSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        private readonly IProfileService profileService;
        private readonly IFactory<IEnumerable<ISynchronizationTrigger>> triggerFactory;
        private readonly IFactory<SynchronizerBase.DebugSettings> settingsFactory;

        public ProfileServiceSynchronizerFactory(IProfileService profileService, IFactory<IEnumerable<ISynchronizationTrigger>> triggerFactory,
                                                 IFactory<SynchronizerBase.DebugSettings> settingsFactory)
        {
            this.profileService = profileService;
            this.triggerFactory = triggerFactory;
            this.settingsFactory = settingsFactory;
        }

        /// <summary>
        /// Nothing here checks for an existing synchronizer; ProfileSynchronizerManager does that
        /// before calling Create.
        /// </summary>
        public ISynchronizer<IProfile> Create(IProfile profile) => new ProfileServiceSynchronizer(profile, profileService, triggerFactory.Create(), settingsFactory.Create());
    }
}
