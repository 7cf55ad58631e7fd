/*
 * Wraps a profile manager so that its profile list follows the profile service. Collection
 * members, events, Current and Capacity pass straight through to the inner manager, and removal
 * also drops the profile's synchronizer. The full Synchronize fetches the server's list, removes
 * local profiles the server lacks, adds the ones it is missing, then synchronizes every local
 * profile in parallel through the synchronizer manager. Failures are gathered per profile and
 * passed to an optional filter that may swallow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Profiles.Service;
using Ralvania.Profiles.Storage;
using Ralvania.Profiles.Synchronization.Utilities;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization
{
    public class SyncProfileManager : IProfileManager, ISyncProfileManager
    {
        private readonly string id;
        [NotNull] private readonly IProfileManager manager;
        [NotNull] private readonly IProfileService service;
        [NotNull] private readonly ISynchronizerManager<IProfile> synchronizerManager;

        public event ProfileHandler onAdded { add => manager.onAdded += value; remove => manager.onAdded -= value; }

        public event ProfileHandler onRemoved { add => manager.onRemoved += value; remove => manager.onRemoved -= value; }

        public event ProfileHandler onUpdated { add => manager.onUpdated += value; remove => manager.onUpdated -= value; }

        public event ProfileHandler onSelected { add => manager.onSelected += value; remove => manager.onSelected -= value; }

        public int Capacity { get => manager.Capacity; set => manager.Capacity = value; }

        public IProfile Current { get => manager.Current; set => manager.Current = value; }
        
        public SyncProfileManager(IProfileManager manager, IProfileService service, ISynchronizerManager<IProfile> synchronizerManager)
        {
            this.manager = manager;
            this.service = service;
            this.synchronizerManager = synchronizerManager;
        }

        public async UniTask<IProfile> Synchronize(IProfile profile, CancellationToken cancellationToken = default)
        {
            // Reuses the profile's existing synchronizer or makes one through the synchronizer
            // manager.
            var synchronizer = synchronizerManager.GetOrCreate(profile);

            try
            {
                // A Failed result becomes an exception carrying the synchronizer's fault, so
                // callers see a failure as a throw.
                if (await synchronizer.Synchronize(cancellationToken: cancellationToken) == SynchronizationState.Failed)
                    throw new ProfileSynchronizationException(profile, synchronizer.Fault);
            }
            catch (Exception syncException) when (syncException is not OperationCanceledException)
            {
                throw;
            }

            return profile;
        }

        public async UniTask<IEnumerable<IProfile>> Synchronize(CancellationToken cancellationToken = default,
                                                                Func<IProfile, Exception, bool> catchException = null)
        {
            var syncProfiles = await service.GetProfiles(cancellationToken);

            // A local profile is kept only if the server list Contains it, by whatever equality
            // the profiles define.
            var profilesToRemove = this.Where(profile => !syncProfiles.Contains(profile)).ToList();
            // Removals run together; the outcomes come back in the order of profilesToRemove, so
            // index i pairs each outcome with its profile.
            var removeResult = await profilesToRemove.Select(profile => this.SynchronizedRemove(profile, cancellationToken))
                                                     .WhenAllOrException();

            // Without a filter no failure is swallowed, so the first failing profile in list order
            // throws.
            catchException ??= (profile, exception) => false;

            for (var i = 0; i < removeResult.Length; i++)
            {
                var resultOrException = removeResult[i];
                var profile = profilesToRemove[i];
                if (!resultOrException.IsSuccess && !catchException(profile, resultOrException.Exception))
                {
                    // Other errors are wrapped with state Failed, and anything not already tied to
                    // a profile is wrapped again with it, so callers always get a
                    // ProfileSynchronizationException.
                    var syncException = resultOrException.Exception as SynchronizationException ?? new SynchronizationException(SynchronizationState.Failed, resultOrException.Exception);
                    throw syncException is ProfileSynchronizationException
                              ? syncException
                              : new ProfileSynchronizationException(profile, syncException);
                }
            }

            foreach (var syncProfile in syncProfiles)
            {
                // Only profiles not already present are added, so existing local objects are kept.
                if (!Contains(syncProfile))
                    Add(syncProfile);
            }

            // Covers every local profile, including any whose removal failed and was swallowed;
            // ElementAt(i) below relies on the same enumeration order in both passes.
            var result = await this.Select(profile => Synchronize(profile, cancellationToken))
                                   .WhenAllOrException();
            for (var i = 0; i < result.Length; i++)
            {
                var resultOrException = result[i];
                var profile = this.ElementAt(i);
                if (!resultOrException.IsSuccess && !catchException(profile, resultOrException.Exception))
                {
                    var syncException = resultOrException.Exception as SynchronizationException ?? new SynchronizationException(SynchronizationState.Failed, resultOrException.Exception);
                    throw syncException is ProfileSynchronizationException
                              ? syncException
                              : new ProfileSynchronizationException(profile, syncException);
                }
            }

            // Returns the server's list, not the local collection.
            return syncProfiles;
        }

        public virtual async UniTask<IProfile> SynchronizedCreate(string nickname, CancellationToken cancellationToken = default)
        {
            // The service creates the profile first, and it is added locally only if that call
            // succeeds; no synchronizer is made here.
            var profile = await service.Create(nickname, cancellationToken);
            Add(profile);

            return profile;
        }

        public virtual async UniTask<IProfile> SynchronizedDelete([NotNull] IProfile profile, CancellationToken cancellationToken = default)
        {
            // Unknown profiles are rejected before the service is contacted.
            if (!Contains(profile)) throw new ArgumentException($"Profile {profile} is unknown");

            await service.Delete(profile, cancellationToken);
            // Local removal, which also drops the synchronizer, happens only after the service
            // delete completes.
            Remove(profile);
            return profile;
        }

        /// <summary>
        /// Reads straight from the service and does not add the result to the local list.
        /// </summary>
        public UniTask<IProfile> SynchronizedGet(string id, CancellationToken cancellationToken = default) => service.Get(id, cancellationToken);

        public void Update(IProfile profile)
        {
            manager.Update(profile);
        }

        public virtual IProfile Get(string id)
        {
            return manager.Get(id);
        }

        public IEnumerator<IProfile> GetEnumerator() => manager.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)manager).GetEnumerator();

        public void Add(IProfile item) => manager.Add(item);

        public void Clear()
        {
            // Synchronizers are dropped while the profiles can still be enumerated, before the
            // inner manager is cleared.
            foreach (var profile in this)
                synchronizerManager.Remove(profile);
            manager.Clear();
        }

        public bool Contains(IProfile item) => manager.Contains(item);

        public void CopyTo(IProfile[] array, int arrayIndex) => manager.CopyTo(array, arrayIndex);

        public bool Remove(IProfile item)
        {
            // The synchronizer is dropped even when the inner manager does not hold the item.
            synchronizerManager.Remove(item);
            return manager.Remove(item);
        }

        public int Count => manager.Count;

        public bool IsReadOnly => manager.IsReadOnly;

        public IDisposable Subscribe(IObserver<ProfileManagerState> observer) => manager.Subscribe(observer);

        public void SetState(ProfileManagerState state) => manager.SetState(state);

        public ProfileManagerState GetState() => manager.GetState();
    }
}
