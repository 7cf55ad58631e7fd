/*
 * Builds a simulated client: a ProfileManager wrapped in a session stub, a state manager stub and
 * a SyncProfileManager. Each profile gets a composite synchronizer for data, the profile service
 * and state, all sharing one trigger set and one debug color. GenerateLocalStorage seeds local
 * state and profile data for every managed profile. The random helpers pick managed profiles.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Profiles.Service;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.Metadata;
using Ralvania.Profiles.Synchronization.Service;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using Ralvania.Synchronization.Stubs;
using UnityEngine;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileClientStub
    {
        /// <summary>
        /// Shared counter across instances; each new client takes the next number.
        /// </summary>
        static int nextId;
        int id;
        
        public ISyncProfileManager Manager { get; }
        public ProfileStateManagerStub.Factory StateManager { get; }
        public ProfileSessionManagerStub Session { get; }

        /// <summary>
        /// UnityEngine's integer Random.Range excludes the maximum, giving an index from 0 to Count
        /// minus one; the manager must hold at least one profile.
        /// </summary>
        public IProfile GetRandomProfile() => Manager.ElementAt(Random.Range(0, Manager.Count));

        public IProfile GetRandomProfile(IProfile exclude)
        {
            var profile = GetRandomProfile();
            // Compares by reference and only ends once a profile other than exclude is drawn, so
            // the manager must hold another profile.
            while (profile == exclude)
                profile = GetRandomProfile();
            
            return profile;
        }
        
        public ProfileClientStub(
            ICloudStorageServiceWithRefreshableToken cloud, IProfileService service,
            int profileCapacity,
            IEnumerable<ISynchronizationTrigger> triggers = null,
            Color color = default,
            bool debug = false)
        {
            id = nextId++;
            // The default color becomes a random hue with saturation 0.7 and value 1.
            color = color == default ? Random.ColorHSV(0, 1, 0.7f, 0.7f, 1, 1) : color;
            // Null triggers become an empty sequence; the factory hands back this same sequence on
            // every call.
            triggers = triggers ?? System.Linq.Enumerable.Empty<ISynchronizationTrigger>();
            var triggerFactory = new FuncFactory<IEnumerable<ISynchronizationTrigger>>(() => triggers);
            // The session stub works on the unwrapped manager, while Manager exposes the
            // synchronized wrapper around it.
            var manager = new ProfileManager(profileCapacity);
            Session = new ProfileSessionManagerStub(manager);
            StateManager = new ProfileStateManagerStub.Factory(Session);
            // The three factories are ordered data, service, state; each settings factory produces
            // fresh settings carrying the same debug flag and color.
            var synchronizerManager = new ProfileSynchronizerManager(new ProfileSynchronizerFactory(new List<IFactory<IProfile, ISynchronizer<IProfile>>> {
                new ProfileDataSynchronizerFactory(cloud, triggerFactory,
                    new FuncFactory<CloudStorageSynchronizer.Settings>(() => new CloudStorageSynchronizer.Settings{
                        debug = debug, 
                        debugColor = color
                    })),
                new ProfileServiceSynchronizerFactory(service, triggerFactory,
                    new FuncFactory<SynchronizerBase.DebugSettings>(() => new SynchronizerBase.DebugSettings{
                        enabled = debug, 
                        color = color
                    })),
                new ProfileStateSynchronizerFactory(cloud, triggerFactory, StateManager,
                    new FuncFactory<CloudStorageSynchronizer.Settings>(() => new CloudStorageSynchronizer.Settings{
                        debug = debug, 
                        debugColor = color
                    })),
                }, triggerFactory));
            Manager = new SyncProfileManager(manager, service, synchronizerManager);
        }

        public void GenerateLocalStorage(System.Func<IProfile, string> dataFactory, System.Func<IProfile, IDictionary<string, string>> metadataFactory)
        {
            foreach (var profile in Manager)
            {
                var data = dataFactory(profile).GetBytes();
                var metadata = metadataFactory(profile);
                // For each profile, the commit is built from the generated bytes and metadata, a
                // state entry is created, and the commit is applied to that state and then to the
                // profile's data.
                var commit = new ProfileStateManagerStub.Commit(profile, data, metadata);
                // The entry must exist before the indexer below reads it.
                StateManager.Create(profile);
                StateManager[profile].UpdateState(commit);
                commit.UpdateProfileData(profile);
            }
        }
    }
}
