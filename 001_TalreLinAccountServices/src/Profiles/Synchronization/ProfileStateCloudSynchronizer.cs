/*
 * Synchronizes a profile's state resource with cloud storage. The constructor gets the profile's
 * session, creating it if needed, and builds a state manager for that session. It also builds a
 * storage service for the profile and resolves the remote path under the "state" key.
 */
using System.Collections.Generic;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Handles state synchronization for a <see cref="IProfile"/>.
    /// </summary>
    public class ProfileStateCloudSynchronizer : Ralvania.Profiles.Synchronization.State.ProfileStateCloudSynchronizer
    {
        /// <inheritdoc/>
        public ProfileStateCloudSynchronizer(IProfileCloudResourcePathProvider profileCloudResourcePathProvider,
                                             IProfile entity,
                                             IProfileSessionManager profileSessionManager,
                                             IFactory<IProfileSession, IProfileStateManager> stateManager,
                                             IFactory<IProfile, ICloudStorageServiceWithRefreshableToken> cloudStorageService,
                                             IEnumerable<ISynchronizationTrigger> triggers,
                                             CloudStorageSynchronizer.Settings settings)
            : base(entity, stateManager.Create(profileSessionManager.GetOrCreate(entity)), cloudStorageService.Create(entity), triggers, settings)
        {
            // Fixed at construction and kept under a separate key from the metadata resource.
            RemoteResourcePath = profileCloudResourcePathProvider.GetRemoteResourcePath(entity, "state");
        }


        /// <inheritdoc/>
        public override string RemoteResourcePath { get; }


        /// <inheritdoc/>
        public override void Dispose()
        {
            // The state is cleared before base disposal runs, so the state manager no longer holds
            // the profile's state once synchronization stops.
            StateManager.SetState(null);
            base.Dispose();
        }
    }
}
