/*
 * Builds a ProfileStateCloudSynchronizer for a given profile. The cloud service is shared by every
 * synchronizer it makes, while the state manager, triggers and settings come from their factories
 * on each Create call, with the state manager factory keyed by profile.
 */
using System.Collections.Generic;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    public class ProfileStateSynchronizerFactory : IFactory<IProfile, ISynchronizer<IProfile>>
    {
        private readonly ICloudStorageServiceWithRefreshableToken cloud;
        private readonly IFactory<IEnumerable<ISynchronizationTrigger>> triggerFactory;
        private readonly IFactory<IProfile, IProfileStateManager> storageFactory;
        private readonly IFactory<CloudStorageSynchronizer.Settings> settingsFactory;

        public ProfileStateSynchronizerFactory(ICloudStorageServiceWithRefreshableToken cloud, IFactory<IEnumerable<ISynchronizationTrigger>> triggerFactory,
                                               IFactory<IProfile, IProfileStateManager> storageFactory, IFactory<CloudStorageSynchronizer.Settings> settingsFactory)
        {
            this.cloud = cloud;
            this.triggerFactory = triggerFactory;
            this.storageFactory = storageFactory;
            this.settingsFactory = settingsFactory;
        }

        /// <summary>
        /// The new synchronizer owns the state manager it receives and disposes it when the
        /// synchronizer is disposed.
        /// </summary>
        public ISynchronizer<IProfile> Create(IProfile profile) => new ProfileStateCloudSynchronizer(profile, storageFactory.Create(profile), cloud, triggerFactory.Create(), settingsFactory.Create());
    }
}
