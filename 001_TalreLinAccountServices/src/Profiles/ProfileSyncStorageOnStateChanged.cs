using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using System;
using Ralvania.Profiles;
using Ralvania.Synchronization;

namespace TalreLin.AccountServices.Profiles
{
    /// <summary>
    /// This uploads the profile state on every commit the state manager reports while the session
    /// is playing.
    /// </summary>
    public class ProfileSyncStorageOnStateChanged : SynchronizationTrigger<ProfileStateCloudSynchronizer, IProfile>, IObserver<ICommit>
    {
        private readonly IProfileSessionManager profileSessionManager;
        private IDisposable storageChangeSubscription;

        public ProfileSyncStorageOnStateChanged(IProfileSessionManager profileSessionManager)
        {
            this.profileSessionManager = profileSessionManager;
        }
        
        public override void Initialize()
        {
            // The subscription is kept so Dispose can detach from the state manager.
            storageChangeSubscription = Synchronizer.StateManager.Subscribe(this);
        }

        public void OnCompleted()
        {
            // The commit stream is not expected to complete or fail, and either event throws.
            throw new NotSupportedException();
        }

        public void OnError(Exception error)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A commit that arrives while a sync is running is skipped, not queued. A later commit or
        /// trigger has to pick it up.
        /// </summary>
        public void OnNext(ICommit value)
        {
            // This condition prevents calling Synchronize() before the user have granted storage permission
            if (profileSessionManager.GetOrCreate(Synchronizer.Entity).IsPlaying() && !Synchronizer.IsSynchronizing)
            {
                // Start synchronization after state has been changed, and do it on the same thread to ensure that
                // the state is synchronized as soon as possible without any delays
                Synchronizer.Synchronize().SuppressCancellationThrow();
            }
        }
        
        public override void Dispose()
        {
            storageChangeSubscription.Dispose();
        }
    }
}
