/*
 * Bundles a simulated backend for tests: a network stub, a cloud storage stub, a profile service
 * seeded with generated profiles and a cloud storage service over that network and storage. Delay
 * keeps the network and profile-service delays equal. CreateProfileResources uploads one file per
 * seeded profile at its resource path, with content and metadata from the given functions, and
 * completes when all uploads finish.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Stubs;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Profiles.Service;
using Ralvania.Synchronization.Stubs;

namespace Ralvania.Profiles.Synchronization
{
    public class ProfileBackendStub
    {
        public NetworkStub NetworkStub { get; }
        public CloudStorageStub Storage { get; }
        public ProfileServiceStub ProfileService { get; }
        public CloudStorageServiceStubWithRefresh CloudService { get; }

        public float Delay
        {
            get => NetworkStub.Delay;
            set
            {
                NetworkStub.Delay = value;
                // Both delays are set together so the two simulated latencies stay in step.
                ProfileService.delay = value;
            }
        }
    
        public ProfileBackendStub(int profiles = 10, float delay = 0.1f)
        {
            Storage = new CloudStorageStub();
            // Seeds profiles with ids "0" up to profiles minus one.
            ProfileService = new ProfileServiceStub(ProfileTestUtility.GenerateProfileSet(profiles), delay);
            NetworkStub = new NetworkStub(delay);
            CloudService = new CloudStorageServiceStubWithRefresh("authToken", NetworkStub, Storage);
        }
    
        public UniTask CreateProfileResources(string resource, System.Func<Profile, string> data, System.Func<Profile, IDictionary<string, string>> metadata)
        {
            return UniTask.WhenAll(ProfileService.profiles.Select(p => CloudService.Create(
                    new CreateRequest{
                        File = data(p).GetBytes(), 
                        Metadata = metadata(p)
                    }, p.GetCloudResourcePath(resource))));
        }
    }
}
