/*
 * Keeps a profile's nickname in step with the profile service. A pass in state None, Changed or
 * Outdated pulls the server's nickname, and a pass in state Synchronized pushes the nickname if it
 * was edited locally. cachedNickname holds the last value known to match the server, and comparing
 * it with the profile is how a local edit is detected.
 */
using Ralvania.Profiles.Service;
using Ralvania.Synchronization;

using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Synchronization.Service
{
    public class ProfileServiceSynchronizer : SynchronizerBase<IProfile>
    {
        private readonly IProfileService service;
        /// <summary>
        /// Last nickname read from or sent to the service; it is seeded from the entity so that an
        /// unedited profile is not pushed.
        /// </summary>
        private string cachedNickname;

        private IProfile Profile => Entity;
        
        public ProfileServiceSynchronizer(IProfile entity, IProfileService service, IEnumerable<ISynchronizationTrigger> synchronizationTriggers, DebugSettings debug = default)
                : base(entity, synchronizationTriggers, debug)
        {
            this.service = service;
            cachedNickname = entity.Nickname;
        }

        public override string ToString() => GetType().Name + "(" + Profile.Id + ")";

        protected override async UniTask<SynchronizationState> SynchronizeState(SynchronizationState state, int requestId, CancellationToken cancellationToken)
        {
            switch (state)
            {
                case SynchronizationState.Failed:
                    // Reruns the pass with the state recorded in the fault, then falls through to
                    // report Synchronized.
                    await SynchronizeState(Fault.State, requestId, cancellationToken);
                    break;
                case SynchronizationState.None:
                case SynchronizationState.Changed:
                case SynchronizationState.Outdated:
                    var profileFromService = await service.Get(Profile.Id, cancellationToken);
                    Profile.Nickname = profileFromService.Nickname;
                    cachedNickname = profileFromService.Nickname;
                    break;
                case SynchronizationState.Synchronized:
                    // Example: cached "Ann" and profile "Bob" sends the profile and sets the cache
                    // to "Bob"; if both are "Ann", the pass pulls from the service as the Changed
                    // case does.
                    if (cachedNickname != Profile.Nickname)
                    {
                        await service.Update(Profile, cancellationToken);
                        // The cache advances only after a finished, uncancelled update, so the
                        // mismatch stays and is retried on a later pass.
                        cancellationToken.ThrowIfCancellationRequested();
                        cachedNickname = Profile.Nickname;
                    }
                    else
                    {
                        await SynchronizeState(SynchronizationState.Changed, requestId, cancellationToken);
                    }

                    break;
                default: throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }

            return SynchronizationState.Synchronized;
        }
    }
}
