/*
 * Synchronizes a profile's metadata resource with cloud storage and refreshes the profile
 * manager's record after local data is applied. The constructor builds a storage service for this
 * profile and resolves its remote path under the "metadata" key. SetLocal passes through to the
 * base class and also schedules a deferred manager update.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization
{
    /// <summary>
    /// Handles metadata synchronization for a <see cref="IProfile"/>.
    /// </summary>
    public class ProfileMetadataCloudSynchronizer : Ralvania.Profiles.Synchronization.Metadata.ProfileMetadataCloudSynchronizer
    {
        private readonly IProfileManager profileManager;
        private readonly IProfileCloudResourcePathProvider profileCloudResourcePathProvider;


        /// <inheritdoc/>
        public ProfileMetadataCloudSynchronizer(IProfileManager profileManager,
                                                IProfileCloudResourcePathProvider profileCloudResourcePathProvider,
                                                IProfile entity,
                                                IFactory<IProfile, ICloudStorageServiceWithRefreshableToken> cloudStorageService,
                                                IEnumerable<ISynchronizationTrigger> triggers,
                                                CloudStorageSynchronizer.Settings settings)
            : base(entity, cloudStorageService.Create(entity), triggers, settings)
        {
            this.profileManager = profileManager;
            // Computed once at construction, so the path stays fixed for the synchronizer's
            // lifetime.
            RemoteResourcePath = profileCloudResourcePathProvider.GetRemoteResourcePath(entity, "metadata");
        }


        /// <inheritdoc/>
        public override string RemoteResourcePath { get; }


        /// <inheritdoc/>
        public override UniTask SetLocal(ICommit commit, CancellationToken cancellationToken)
        {
            // The caller gets the base task unchanged; the manager refresh runs separately and is
            // not awaited.
            var task = base.SetLocal(commit, cancellationToken);
            UpdateProfileAsync().Forget();
            return task;
        }


        private async UniTask UpdateProfileAsync()
        {
            // Yielding moves the update to a later player-loop step instead of running it inside
            // the SetLocal call.
            await UniTask.Yield();

            // A profile the manager no longer holds is skipped rather than updated.
            if (profileManager.Contains(Entity))
            {
                profileManager.Update(Entity);
            }
        }
    }
}
