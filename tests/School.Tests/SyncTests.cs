using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using Ralvania.CloudStorage.Models;
using Ralvania.CloudStorage.Stubs;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Ralvania.Synchronization;
using Ralvania.Synchronization.Stubs;
using Ralvania.Synchronization.Tests;
using Ralvania.Synchronization.Triggers;
using TalreLin.Net.Http;
using UnityEngine.StandIn;
using Xunit;

namespace School.Tests
{
    /// <summary>Runs UniTasks on the stand-in engine's frames until they end.</summary>
    static class SyncFrames
    {
        public static T Run<T>(UniTask<T> task)
        {
            var awaiter = task.GetAwaiter();
            // Frames 0 to 50 run back to back, and each later frame sleeps 1 ms, giving timed work
            // real time to pass without spinning.
            for (var frame = 0; !awaiter.IsCompleted; frame++)
            {
                // The limit is 20000 frames, which includes 19949 one-millisecond sleeps, so a
                // task that never ends fails after roughly 20 seconds.
                if (frame == 20000) throw new TimeoutException();
                Player.Frame();
                if (frame > 50) Thread.Sleep(1);
            }
            // GetResult returns the value or rethrows the task's exception, so a failed task fails
            // the test.
            return awaiter.GetResult();
        }

        /// <summary>
        /// The untyped task is continued into one that returns 0, so that the same frame loop can
        /// run it.
        /// </summary>
        public static void Run(UniTask task) => Run(task.ContinueWith(() => 0));
    }

    public class SyncTests : EngineTest
    {

        [Fact]
        public void SynchronizerGoesThroughStatesFaultsAndRetries()
        {
            var stub = new SynchronizerStub(0, null);
            Assert.Equal(SynchronizationState.None, stub.State);
            Assert.Equal(SynchronizationState.Synchronized, SyncFrames.Run(stub.SynchronizeStubSuccess()));

            Assert.Equal(SynchronizationState.Faulted,
                SyncFrames.Run(stub.SynchronizeStubFault(new SynchronizationException(SynchronizationState.Changed), 2)));
            Assert.Equal(SynchronizationState.Changed, stub.Fault.State);

            // The retry decorator synchronizes again while the fault passes its filter; the second attempt succeeds.
            var retrying = stub.DecorateRetry(fault => fault.RecoverAttempts < 3);
            Assert.Equal(SynchronizationState.Synchronized, SyncFrames.Run(retrying.Synchronize()));
            Assert.Null(stub.Fault);
            // The count covers every core synchronization that completed in this test, including
            // the earlier ones.
            Assert.Equal(4, stub.SynchronizeCoreCallsComplete);
        }

        [Fact]
        public void PauseDecoratorHoldsSynchronizationAfterTooManyRequests()
        {
            var stub = new SynchronizerStub(0, null)
            {
                NextException = new SynchronizationException(SynchronizationState.Changed,
                    new CloudStorageBackendException(HttpStatusCode.TooManyRequests, "429")),
                NextExceptionCounter = 1,
            };
            var pausable = new CloudStoragePauseDecorator(stub, new CloudStoragePauseDecorator.Settings());

            Assert.Equal(SynchronizationState.Faulted, SyncFrames.Run(pausable.Synchronize()));
            Assert.True(pausable.IsPaused);
            // While paused, the call does not reach the stub's core, so the completed count stays
            // 1.
            SyncFrames.Run(pausable.Synchronize());
            Assert.Equal(1, stub.SynchronizeCoreCallsComplete);

            pausable.Resume();
            // After Resume the exception has already been used up, so the call succeeds.
            Assert.Equal(SynchronizationState.Synchronized, SyncFrames.Run(pausable.Synchronize()));
        }

        [Fact]
        public void ResumeTriggerSynchronizesWhenTheAppComesBack()
        {
            var stub = new SynchronizerStub(0, new[] { new OnApplicationResumedTrigger(new string[0]) });
            stub.Initialize();

            // Two frames paused, then unpaused, bring the app back once, and the trigger starts
            // one synchronization.
            Player.Pause(true);
            Player.RunFrames(2);
            Player.Pause(false);
            Player.RunFrames(5);

            Assert.Equal(1, stub.SynchronizeCoreCallsComplete);
            // Dispose ends the stub that Initialize started, together with its trigger.
            stub.Dispose();
        }

        [Fact]
        public void RetryTriggerSynchronizesAgainAfterAFault()
        {
            // The filter accepts every fault, so the first faulted run is retried.
            var stub = new SynchronizerStub(0, new[] { new SynchronizationRetryTrigger(new[] { 1 }, fault => true) });
            stub.Initialize();

            SyncFrames.Run(stub.SynchronizeStubFault(new SynchronizationException(SynchronizationState.Changed), 1));
            Assert.Equal(SynchronizationState.Faulted, stub.State);
            // Waits for the trigger's retry to finish, giving one faulted and one successful core
            // call.
            SyncFrames.Run(UniTask.WaitUntil(() => stub.State == SynchronizationState.Synchronized));

            Assert.Equal(2, stub.SynchronizeCoreCallsComplete);
            stub.Dispose();
        }

        [Fact]
        public void CompositeAndManagerReportTheLowestState()
        {
            var profile = new Profile("1", "a");
            var failing = new SynchronizerStub<IProfile>(profile, 0, null) { NextException = new SynchronizationException(SynchronizationState.Changed) };
            var composite = new CompositeSynchronizer<IProfile>(profile,
                new ISynchronizer<IProfile>[] { new ProfileSynchronizerStub(profile), failing }, new ISynchronizationTrigger[0]);
            // One failing child is enough for the composite to report Faulted.
            Assert.Equal(SynchronizationState.Faulted, SyncFrames.Run(composite.Synchronize()));

            var manager = new ProfileSynchronizerManager(new ProfileSynchronizerFactoryStub());
            var synchronizer = manager.GetOrCreate(profile);
            Assert.Same(synchronizer, manager.GetOrCreate(profile));
            // Create rejects a profile the manager already holds, while GetOrCreate returns the
            // existing synchronizer.
            Assert.Throws<ProfileException>(() => manager.Create(profile));
            SyncFrames.Run(manager.Synchronize(profile));
            Assert.Equal(SynchronizationState.Synchronized, manager.GetState());
            Assert.True(manager.Remove(profile));
            Assert.False(manager.Contains(profile));
        }

        /// <summary>
        /// Each client's data reads "progress N", and N is also passed to the synchronizable, so
        /// clients differ in both content and progress.
        /// </summary>
        static CloudStorageSynchronizableSynchronizerStub Client(CloudStorageServiceStubWithRefresh cloud, int progress) =>
            new CloudStorageSynchronizableSynchronizerStub(
                new SynchronizableStub("id", "save.profile", Encoding.UTF8.GetBytes("progress " + progress), progress), cloud);

        [Fact]
        public void CloudStorageSynchronizerCreatesPullsAndPushes()
        {
            var storage = new CloudStorageStub();
            var cloud = new CloudStorageServiceStubWithRefresh("token", new NetworkStub(0), storage);
            var first = Client(cloud, 1);
            var second = Client(cloud, 2);

            Assert.Equal(SynchronizationState.Synchronized, SyncFrames.Run(first.Synchronize()));
            // The first synchronization with empty storage creates the single remote record.
            Assert.Equal("progress 1", storage.Single().data);

            // The second client is further on, so it pushes; the first one then pulls.
            SyncFrames.Run(second.Synchronize());
            Assert.Equal("progress 2", storage.Single().data);
            SyncFrames.Run(first.Synchronize());
            Assert.Equal("progress 2", Encoding.UTF8.GetString(first.GetLocal().Data));
        }

        [Fact]
        public void CloudStorageSynchronizerPausesOnTooManyRequests()
        {
            var network = new NetworkStub(0) { HttpStatusCode = HttpStatusCode.TooManyRequests };
            var synchronizer = Client(new CloudStorageServiceStubWithRefresh("token", network, new CloudStorageStub()), 1);

            Assert.Equal(SynchronizationState.Faulted, SyncFrames.Run(synchronizer.Synchronize()));
            Assert.True(synchronizer.IsPaused);
            // The fault's inner exception keeps the HTTP status that caused it.
            Assert.Equal(HttpStatusCode.TooManyRequests, ((CloudStorageBackendException) synchronizer.Fault.InnerException).StatusCode);

            network.HttpStatusCode = HttpStatusCode.OK;
            SyncFrames.Run(synchronizer.Synchronize());
            // The network answers OK again, but the synchronizer stays paused and Faulted until
            // Resume.
            Assert.Equal(SynchronizationState.Faulted, synchronizer.State);
            synchronizer.Resume();
            Assert.Equal(SynchronizationState.Synchronized, SyncFrames.Run(synchronizer.Synchronize()));
        }

        [Fact]
        public void CloudStorageSynchronizerRefreshesTheTokenOnUnauthorized()
        {
            var network = new NetworkStub(0);
            var storage = new CloudStorageStub();
            var cloud = new CloudStorageServiceStubWithRefresh("token", network, storage);
            cloud.InvalidateAuthToken();
            network.HttpStatusCode = HttpStatusCode.Unauthorized;
            // The network returns one 401 while the token is invalidated, so the synchronizer must
            // refresh it before the call succeeds.
            network.SingleError = true;

            var synchronizer = Client(cloud, 1);
            Assert.Equal(SynchronizationState.Synchronized, SyncFrames.Run(synchronizer.Synchronize()));
            Assert.Equal("token", cloud.AuthToken);
            // The stored record is checked for the refreshed token.
            Assert.True(storage.Contains(synchronizer.RemoteResourcePath, "token"));
        }

        [Fact]
        public void SyncProfileManagerFollowsTheProfileServiceAndTheCloud()
        {
            var backend = new ProfileBackendStub(3, 0);
            var client = new ProfileClientStub(backend.CloudService, backend.ProfileService, 10);

            SyncFrames.Run(client.Manager.Synchronize());
            // The backend starts with three profiles, ids 0 to 2, and each one gets a metadata
            // record in cloud storage.
            Assert.Equal(new[] { "0", "1", "2" }, client.Manager.Select(p => p.Id));
            Assert.Equal(3, backend.Storage.Count(r => r.path.EndsWith("/metadata")));

            backend.ProfileService.profiles[1].Nickname = "renamed";
            // Synchronizing one profile picks up the nickname changed on the profile service.
            SyncFrames.Run(client.Manager.Synchronize(client.Manager.Get("1")));
            Assert.Equal("renamed", client.Manager.Get("1").Nickname);

            var created = SyncFrames.Run(client.Manager.SynchronizedCreate("new"));
            Assert.Equal(4, backend.ProfileService.profiles.Count);
            SyncFrames.Run(client.Manager.SynchronizedDelete(created));
            Assert.DoesNotContain(created, client.Manager);
            // Creating a profile brings the service to four, and deleting it brings it back to
            // three.
            Assert.Equal(3, backend.ProfileService.profiles.Count);
        }
    }
}
