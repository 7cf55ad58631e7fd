/*
 * Connects a profile's locally saved data to cloud synchronization as a stream of commits. A
 * Commit wraps serialized profile data along with metadata: star progression, status version, app
 * version and sticker progression. That metadata orders commits so the more advanced state sorts
 * first. While the session's profile plays, each persistence of its data becomes a commit pushed
 * to observers. GetState lazily builds a commit from the profile's file on disk. SetState writes a
 * restored commit back to that file, or deletes the file for null, and refuses to run during play.
 */
using Ralvania.CloudStorage.Utilities;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using VALROVIA.Persistence;
using UniRx;
using Ralvania.Synchronization;
using TalreLin.AccountServices.Storage;
using Ralvania.Profiles.Synchronization.State;
using TalreLin.School.Products;
using TalreLin.School.Core.Progression;
using TalreLin.School.Stickers.Packs;
using ProfileStorageUtility = TalreLin.AccountServices.Profiles.Storage.ProfileStorageUtility;
using Ralvania.CloudStorage;

namespace TalreLin.School.Profiles
{
    public class ProfileStateManager : Ralvania.Profiles.Synchronization.State.IProfileStateManager
    {
        /// <summary>
        /// Wraps another commit, adding typed accessors over its metadata and the ordering used to
        /// choose between versions.
        /// </summary>
        public class Commit : Ralvania.Synchronization.ICommit, IMetadataHolder, IComparable<Ralvania.Synchronization.ICommit>
        {
			/// <summary>
			/// These keys are written by GetMetadata and read by the accessors. A commit missing
			/// one of the integer keys reads it as -1.
			/// </summary>
			public const string progressionKey = "progression";
            public const string progressionVersionKey = "version";
            public const string appVersionKey = "appversion";
            public const string stickersProgressionKey = "stickersprogression";
            private readonly Ralvania.Synchronization.ICommit commit;
            
            /// <summary>
            /// Serializes the model with Unity's JsonUtility, converts it to bytes, and derives the
            /// metadata from the same model.
            /// </summary>
            public Commit(DataPersistenceObjectModel state) : this(new Ralvania.Synchronization.Commit(Ralvania.CloudStorage.Utilities.EncodingUtility.GetBytes(UnityEngine.JsonUtility.ToJson(state)), GetMetadata(state)))
            {
               
            }

            public Commit(Ralvania.Synchronization.ICommit commit)
            {
                this.commit = commit;
            }


            public byte[] Data { get => commit.Data; }
            public IDictionary<string, string> Metadata => commit.Metadata;

            public bool Equals(Ralvania.Synchronization.ICommit other)
            {
                // Delegates to the wrapped commit's own Equals.
                return commit.Equals(other);
            }

            public int Progression
            {
                get
                {
                    return GetValueFromMetadata(progressionKey, Metadata);
                }
            }

			public int ProgressionVersion
            {
                get
                {
                    return GetValueFromMetadata(progressionVersionKey, Metadata);
                }
            }

            /// <summary>
            /// Unlike the integer accessors, this has no -1 fallback. A missing key or an
            /// unparsable string fails here.
            /// </summary>
            public Version AppVersion
            {
                get
                {
                    return Version.Parse(Metadata[appVersionKey]);
                }
            }

            public int StickerProgression
            {
                get
                {
                    return GetValueFromMetadata(stickersProgressionKey, Metadata);
                }
            }

            /// <summary>
            /// Sorts in descending order: each step negates the natural comparison, so the higher
            /// value comes first. The keys are checked in priority order: app major version, then
            /// progression version, then stars, then sticker progression. For example, if this
            /// commit has major 2 and the other has major 1, then 2.CompareTo(1) is 1, and 1 × -1 =
            /// -1, so this commit sorts first. Minor and build numbers are never compared, and the
            /// method returns 0 when all four values match.
            /// </summary>
            public int CompareTo(Ralvania.Synchronization.ICommit other)
            {
                // Wrapping other lets its metadata be read the same way even if it is a plain
                // commit.
                Commit stateCommit = new Commit(other);
                if (AppVersion.Major != stateCommit.AppVersion.Major)
                {
                    return AppVersion.Major.CompareTo(stateCommit.AppVersion.Major) * -1;
                }

                if (ProgressionVersion != stateCommit.ProgressionVersion)
                {
                    return ProgressionVersion.CompareTo(stateCommit.ProgressionVersion) * -1;
                }

                if (Progression != stateCommit.Progression)
                {
                    return Progression.CompareTo(stateCommit.Progression) * -1;
                }

                if (StickerProgression != stateCommit.StickerProgression)
                {
                    return StickerProgression.CompareTo(stateCommit.StickerProgression) * -1;
                }

                return 0;
            }

            /// <summary>
            /// Reads the Status and Stickers/Packs entries of the model. A missing entry falls back
            /// to a default StatusInfo or StickerPackManagerState, so an empty model yields those
            /// defaults' counts.
            /// </summary>
            static IDictionary<string, string> GetMetadata(DataPersistenceObjectModel state)
            {
                var stateAsDictionary = state.GetData();
                string stage = "Status";
                StatusInfo status = stateAsDictionary.ContainsKey(stage) ? stateAsDictionary[stage] as StatusInfo :  new StatusInfo();
                // This is reached when a Status entry exists but is not a StatusInfo. The counts
                // then come from a default StatusInfo.
                if (status == null)
                {
                    Debug.Log("Upgrading storage, resetting to zero for new year!");
                    status = new StatusInfo();
                }

                int progression = status.ActivityStarCount;
                int progressionVersion = status.version;

                string stickerPackStage = "Stickers/Packs";
                // A stored entry that is not a StickerPackManagerState becomes null here, and is
                // replaced by an empty state below.
                StickerPackManagerState stickerPackState = stateAsDictionary.ContainsKey(stickerPackStage) ? stateAsDictionary[stickerPackStage] as StickerPackManagerState : new StickerPackManagerState();
                if (stickerPackState == null)
                {
                    stickerPackState = new StickerPackManagerState();
                }
                int stickersProgression = stickerPackState.Progression;
                // Numbers are formatted with the invariant culture so GetValueFromMetadata parses
                // them back the same way on any device locale. appversion holds the full app
                // version string.
                return new Dictionary<string, string>()
                {
                    {  progressionKey, progression.ToString(CultureInfo.InvariantCulture) },
                    {  progressionVersionKey, progressionVersion.ToString(CultureInfo.InvariantCulture) },
                    {  appVersionKey, Analytics.AppInfoUtility.GetFullVersion() },
                    {  stickersProgressionKey, stickersProgression.ToString(CultureInfo.InvariantCulture) },
                };
            }

			/// <summary>
			/// An absent key returns -1, which sorts after any stored count of 0 or more. For
			/// example, a stored 0 against a missing key gives 0.CompareTo(-1) = 1, and 1 × -1 =
			/// -1, so the commit holding 0 comes first. A present but non-numeric value throws from
			/// int.Parse.
			/// </summary>
			static int GetValueFromMetadata(string key, IDictionary<string, string> metadata)
            {
                if (!metadata.ContainsKey(key))
                {
                    return -1;
                }

                return int.Parse(metadata[key], CultureInfo.InvariantCulture);
            }
        }

        

        /// <summary>
        /// Receives every commit published by UpdateState. Subscribe skips an observer that is
        /// already present.
        /// </summary>
        private readonly List<IObserver<Ralvania.Synchronization.ICommit>> observers = new List<IObserver<Ralvania.Synchronization.ICommit>>();
        private readonly Ralvania.Profiles.Session.IProfileSession profileSession;
        private readonly IDataStorageManager dataStorageManager;
        private readonly IProductInfo productInfo;
        private readonly ISerializor<string> serializer;

        /// <summary>
        /// The cached current commit. It stays null until GetState builds it or until UpdateState
        /// or SetState replaces it.
        /// </summary>
        private Commit commit;

        public ProfileStateManager(IProfileSession profileSession, IDataStorageManager dataStorageManager, IProductInfo productInfo, ISerializor<string> serializer)
        {
            this.profileSession = profileSession;
            this.dataStorageManager = dataStorageManager;
            this.productInfo = productInfo;
            this.serializer = serializer;

            // The constructor subscribes to persistence events, so the manager listens as soon as
            // it exists. Dispose removes the handler.
            Initialize();
        }

        public void Initialize()
        {
            dataStorageManager.onDataModelPersisted += OnStateChanged;
        }

        public void Dispose()
        {
            dataStorageManager.onDataModelPersisted -= OnStateChanged;
        }

        public IDisposable Subscribe(IObserver<Ralvania.Synchronization.ICommit> observer)
        {
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }
            return new Ralvania.Profiles.Unsubscriber<Ralvania.Synchronization.ICommit>(observers, observer);
        }

        public Ralvania.Synchronization.ICommit GetState()
        {
            // Built from the file on disk on the first call and cached afterward. Later calls
            // return the cache until UpdateState or SetState replaces it.
            return commit ?? (commit = new Commit(GenerateStorageData()));
        }

        public void UpdateState(Ralvania.Synchronization.ICommit commit)
        {

            // A wrapper of the incoming commit is cached, while observers receive the original
            // object.
            this.commit = new Commit(commit);
            foreach (IObserver<Ralvania.Synchronization.ICommit> observer in observers)
            {
                observer.OnNext(commit);
            }
        }

        public void SetState(Ralvania.Synchronization.ICommit state)
        {
            // Deleting this file and writing it below both use the same per-profile path that
            // GenerateStorageData reads.
            string filePath = ProfileStorageUtility.ProfileStoragePath(profileSession.Profile, productInfo.Name);

            // A null state removes the local file if it exists. The cached commit and the
            // persistence setting are left unchanged.
            if (state == null)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return;
            }

            if (profileSession.IsPlaying())
            {
                // there might be default data in memory, this method is expected to be used only during synchronization task or if the player is not playing
                throw new ProfileStateSynchronizationException(profileSession.Profile, "unable to restore commit during profile play session");
            }

            var playSession = profileSession.PlaySession;
            if (playSession != null && !playSession.IsPlaying)
            {
                // disable persistence until the player is playing back
                // this prevents any concurrent overwrite and to play a "zombie" activity restoring some data by accident in the session
                dataStorageManager.SetEnabled(profileSession.Profile.Id, false);
            }

            // set the commit to avoid a commit loop
            commit = new Commit(state);

            // The commit bytes are converted to a string and written directly as the profile file.
            // GenerateStorageData later reads that file back through the serializer.
            File.WriteAllText(filePath, state.Data.GetString());
            Debug.Log("===> A version of the profile state was restored from cloud");
        }

        /// <summary>
        /// Persistence events for other profiles are ignored, and so are events while the profile
        /// is not playing. Otherwise every key in the storage is copied into a fresh model, so
        /// observers receive the full data each time and not only the changed keys.
        /// </summary>
        private void OnStateChanged(string id, IFullDataStorage storage)
        {
            if (profileSession.Profile.Id != id) 
            {
                // event triggered from another profile
                return;
            }

            if (profileSession.IsPlaying()) 
            {
                var state = new DataPersistenceObjectModel();
                state.GetData();
                foreach (string key in storage.GetAllKeys())
                {
                    state.GetData()[key] = storage.Get(key);
                }
                UpdateState(new Commit(state));
            }
        }

        /// <summary>
        /// A missing file yields an empty model. If loading throws, the error is reported and the
        /// method still returns a model instead of throwing.
        /// </summary>
        private DataPersistenceObjectModel GenerateStorageData()
        {
            string filePath = ProfileStorageUtility.ProfileStoragePath(profileSession.Profile, productInfo.Name);
            var model = new DataPersistenceObjectModel();
            if (File.Exists(filePath))
            {
                try
                {
                    ObjectFileStorer file = new ObjectFileStorer(serializer, filePath, false);
                    model = file.LoadObject<DataPersistenceObjectModel>();
                    model.GetData();
                }
                catch (Exception e)
                {
                    Utilities.BugFix.Report(string.Format("{0}: Could not load profile {1} \n {2} \n Reset model.", nameof(ProfileStateManager), profileSession.Profile.ToString(), e.ToString()));
                }

            }
            return model;
        }
    }
}
