/*
 * Synchronizes a profile's saved state with a cloud resource named "state" under the profile's
 * cloud path, with the profile state manager as the local side. The base class drives the exchange
 * and calls GetLocal, SetLocal and LocalExists here. A state-manager error raised while writing is
 * wrapped as a SynchronizationException, and when base recovery still fails for such a cause,
 * recovery makes one more resolution attempt.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    public class ProfileStateCloudSynchronizer : CloudStorageSynchronizer<IProfile>
    {
        public const string resourceName = "state";

        public IProfileStateManager StateManager { get; }

        public ProfileStateCloudSynchronizer([NotNull] IProfile entity, [NotNull] IProfileStateManager stateManager,
                                             [NotNull] ICloudStorageServiceWithRefreshableToken cloudStorageService, [NotNull] IEnumerable<ISynchronizationTrigger> triggers,
                                             CloudStorageSynchronizer.Settings settings) : base(entity, cloudStorageService, triggers, settings)
        {
            StateManager = stateManager;
            // The property is getter-only, so this path is fixed for the synchronizer's lifetime.
            RemoteResourcePath = entity.GetCloudResourcePath(resourceName);
        }

        protected override async UniTask<SynchronizationState> RecoverState(SynchronizationState state, int requestId, CancellationToken cancellationToken)
        {
            var recoveredState = await base.RecoverState(state, requestId, cancellationToken);
            // Only a failure whose inner cause is a state-manager exception, such as a session
            // still playing, gets another ResolveState from the faulted state; any other result is
            // returned as is.
            if (recoveredState == SynchronizationState.Failed && Fault.InnerException is ProfileStateSynchronizationException)
            {
                return await ResolveState(Fault.State, requestId, cancellationToken);
            }

            return recoveredState;
        }

        /// <summary>
        /// Empty override: an outdated-client exception triggers no extra action in this
        /// synchronizer.
        /// </summary>
        public override void OnOutdatedClientSynchronizationException()
        {
        }

        public override string RemoteResourcePath { get; }

        public override UniTask SetLocal(ICommit commit, CancellationToken cancellationToken)
        {
            try
            {
                StateManager.SetState(commit);
            }
            catch (ProfileStateSynchronizationException stateException)
            {
                // Carries the current State, with the state-manager error as the inner exception,
                // which is the cause RecoverState checks for.
                throw new SynchronizationException(State, stateException);
            }

            return UniTask.CompletedTask;
        }

        public override ICommit GetLocal()
        {
            return StateManager.GetState();
        }

        public override bool LocalExists()
        {
            // A null state from the manager means there is nothing stored locally yet.
            return StateManager.GetState() != null;
        }

        public override string ToString()
        {
            return $"{GetType().Name}[{Entity.Id}]";
        }

        public override void Dispose()
        {
            base.Dispose();
            // The synchronizer owns its state manager and disposes it after the base cleanup.
            StateManager.Dispose();
        }
    }
}
