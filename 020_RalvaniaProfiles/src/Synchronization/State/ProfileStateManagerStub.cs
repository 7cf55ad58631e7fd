/*
 * In-memory profile state manager that keeps one profile's state both as a commit and as text
 * data. SetState refuses writes while the session is playing and can be primed to throw once; a
 * successful write copies progression and generation into the profile. UpdateState stores a commit
 * and notifies subscribers. The nested Factory hands out one stub per profile, and the nested
 * Commit wraps a generic commit and orders commits by data generation, then by progression or
 * last-modified time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvania.CloudStorage;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Profiles.Session;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    public class ProfileStateManagerStub : IProfileStateManager
    {
        /// <summary>
        /// Makes the next non-null SetState that gets past the playing check throw this exception;
        /// it is cleared before the throw, so it fires only once.
        /// </summary>
        public Exception NextSetStateException { get; set; }

        /// <summary>
        /// Raw state data as text; GetState rebuilds a commit from it when no commit object is
        /// held.
        /// </summary>
        public string ResourceData { get; set; }

        private readonly List<IObserver<ICommit>> observers = new List<IObserver<ICommit>>();

        private readonly IProfileSession profileSession;

        private Commit commit;

        public ProfileStateManagerStub(IProfileSession profileSession)
        {
            this.profileSession = profileSession;
        }

        public IDisposable Subscribe(IObserver<ICommit> observer)
        {
            observers.Add(observer);
            return new Unsubscriber<ICommit>(observers, observer);
        }

        /// <summary>
        /// Delegates to the stored commit, so a SetState or UpdateState with a non-null state must
        /// come first.
        /// </summary>
        public int CompareTo(ICommit other) => commit.CompareTo(other);

        public void SetState(ICommit state)
        {
            // A null state (a synchronizer let go of its profile) clears the stored data, as the real state manager does.
            if (state == null) { ResourceData = null; commit = null; return; }

            // Checked before the primed exception, so a playing session takes precedence and
            // NextSetStateException stays armed.
            if (profileSession.IsPlaying()) throw new ProfileStateSynchronizationException(profileSession.Profile, $"{profileSession} is playing");

            if (NextSetStateException != null)
            {
                var exception = NextSetStateException;
                NextSetStateException = null;
                throw exception;
            }

            ResourceData = state.Data.GetString();
            commit = new Commit(profileSession.Profile, state);
            // Copies the commit's progression and data generation into the profile's
            // ProfileProgression, creating it if absent.
            commit.UpdateProfileData(profileSession.Profile);
        }

        public ICommit GetState()
        {
            if (commit != null) return commit;
            // With no commit and no data there is no local state, which LocalExists reports as
            // false.
            if (string.IsNullOrEmpty(ResourceData)) return null;

            // The rebuilt commit takes its metadata from the profile's current ProfileProgression
            // through the two-argument constructor.
            return new Commit(profileSession.Profile, ResourceData.GetBytes());
        }

        public void UpdateState(ICommit commit)
        {
            ResourceData = commit.Data.GetString();
            this.commit = new Commit(profileSession.Profile, commit);
            // Unlike SetState, this skips the playing check, and subscribers receive the commit as
            // passed in, not the wrapper.
            foreach (var observer in observers)
                observer.OnNext(commit);
        }

        public virtual void Dispose()
        {
        }

        public class Factory : IFactory<IProfile, IProfileStateManager>
        {
            private readonly IProfileSessionManager profileSessionManager;
            
            public ProfileStateManagerStub this[IProfile index]
            {
                get => profileStateManagerMap[index];
                set => profileStateManagerMap[index] = value;
            }

            private readonly Dictionary<IProfile, ProfileStateManagerStub> profileStateManagerMap = new Dictionary<IProfile, ProfileStateManagerStub>();

            public Factory(IProfileSessionManager profileSessionManager)
            {
                this.profileSessionManager = profileSessionManager;
            }

            public IProfileStateManager Create(IProfile profile)
            {
                // Caches by profile, so repeated Create calls for one profile return the same
                // stub; the indexer lets callers read or replace that stub directly.
                if (!profileStateManagerMap.TryGetValue(profile, out var stateManager))
                    return profileStateManagerMap[profile] = new ProfileStateManagerStub(profileSessionManager.GetOrCreate(profile));

                return stateManager;
            }
        }

        public class Commit : ICommit
        {
            /// <summary>
            /// Parsed from metadata on every read, so it throws if the key is missing or
            /// unparsable.
            /// </summary>
            public int DataGeneration => ProfileProgression.GetDataGeneration(Metadata);

            public float Progression => ProfileProgression.GetProgression(Metadata);

            public Commit(IProfile profile) : this(profile, Enumerable.Empty<byte>())
            {
            }

            /// <summary>
            /// Metadata is a snapshot of the profile's ProfileProgression, including a
            /// last-modified time taken when this commit is built.
            /// </summary>
            public Commit(IProfile profile, IEnumerable<byte> data) : this(profile, new Ralvania.Synchronization.Commit(data, profile.Get<ProfileProgression>().Metadata))
            {
            }

            public Commit(IProfile profile, IEnumerable<byte> data, IDictionary<string, string> metadata) : this(profile, new Ralvania.Synchronization.Commit(data, metadata))
            {
            }

            public Commit(IProfile profile, ICommit commit)
            {
                this.commit = commit;
                this.profile = profile;
            }

            private readonly ICommit commit;
            private readonly IProfile profile;

            public IDictionary<string, string> Metadata => commit.Metadata;

            public byte[] Data => commit.Data;

            public void UpdateProfileData(IProfile profile)
            {
                var profileProgression = profile.GetOrCreate<ProfileProgression>();
                profileProgression.progression = Progression;
                profileProgression.dataGeneration = DataGeneration;
            }

            public bool Equals(ICommit other) => commit.Equals(other);

            /// <summary>
            /// Returns 1 when the other commit is newer and -1 otherwise, never 0; &amp;&amp; binds
            /// before ||. Example: generation 2 here against 3 gives 1; with both at 2, progression
            /// 0.5 here against 0.4 gives -1 unless the other was modified later.
            /// </summary>
            public int CompareTo(ICommit other)
            {
                var otherCommit = new Commit(profile, other);
                return otherCommit.DataGeneration > DataGeneration
                       || otherCommit.DataGeneration == DataGeneration
                       && (otherCommit.Progression > Progression || otherCommit.GetLastModifiedDateTime() > this.GetLastModifiedDateTime())
                           ? 1
                           : -1;
            }
        }
    }
}
