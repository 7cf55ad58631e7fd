/*
 * Each operation awaits synchronization of the profile and then applies the local change, so a
 * failed or cancelled synchronization leaves the local manager untouched. The update variant
 * raises the profile's internal update before synchronizing. Clear synchronizes every profile
 * concurrently, checks each result, and clears only when no failure remains unhandled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.Profiles.Synchronization.Utilities;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    public static class ISyncProfileManagerExtensions
    {
        public static async UniTask<IProfile> SynchronizedAddAndSelect(this ISyncProfileManager manager, Profile profile, CancellationToken cancellationToken = default)
        {
            await manager.Synchronize(profile, cancellationToken);
            manager.AddAndSelect(profile);
            
            return profile;
        }
        
        public static async UniTask<IProfile> SynchronizedAdd(this ISyncProfileManager manager, IProfile profile, CancellationToken cancellationToken = default)
        {
            await manager.Synchronize(profile, cancellationToken);
            manager.Add(profile);

            return profile;
        }
        
        public static async UniTask<IProfile> SynchronizedRemove(this ISyncProfileManager manager, IProfile profile, CancellationToken cancellationToken = default)
        {
            await manager.Synchronize(profile, cancellationToken);
            manager.Remove(profile);

            return profile;
        }

        public static async UniTask<IProfile> SynchronizedUpdate(this ISyncProfileManager manager, IProfile profile, CancellationToken cancellationToken = default)
        {
            // Signals the update before synchronization starts, so the pushed profile already
            // reflects it.
            profile.InternalUpdate();
            await manager.Synchronize(profile, cancellationToken);
            manager.Update(profile);

            return profile;
        }
        
        public static async UniTask<IEnumerable<IProfile>> SynchronizedClear(this ISyncProfileManager manager, System.Func<IProfile, System.Exception, bool> catchException = null, CancellationToken cancellationToken = default)
        {
            // Starts synchronizing every profile at once and gathers one result per profile,
            // carrying success, the profile and any exception, as the loop below reads them.
            var results = await manager.Select(profile => manager.Synchronize(profile, cancellationToken))
                .WhenAllOrException();

            // With no handler given, every failure counts as unhandled and throws.
            catchException = catchException ?? ((profile, exception) => false);
            foreach (var result in results)
            {
                // A failure the handler does not accept aborts before Clear; a non-synchronization
                // exception is wrapped with the UNKNOWN state.
                if(!result.IsSuccess && !catchException(result.Result, result.Exception))
                    throw new ProfileSynchronizationException(result.Result, result.Exception as SynchronizationException 
                        ?? new SynchronizationException(SynchronizationState.UNKNOWN, result.Exception));
            }
            
            manager.Clear();

            // Returns a deferred projection of the results to their profiles.
            return results.Select(rr => rr.Result);
        }
    }
}
