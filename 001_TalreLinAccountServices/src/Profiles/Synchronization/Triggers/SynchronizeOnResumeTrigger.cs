/*
 * Starts a synchronization when the app resumes after a long enough pause. The trigger registers
 * with the application event manager in Initialize and unregisters in Dispose.
 */
using System;
using TalreLin.ApplicationEvents;
using Ralvania.Synchronization;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Synchronization.Triggers
{
    public class SynchronizeOnResumeTrigger : SynchronizationTrigger, IApplicationResumeHandler
    {
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// The number of seconds of inactivity that must be exceeded before a resume starts a
            /// sync.
            /// </summary>
            public int intervalThreshold = 120;
        }

        private readonly IApplicationEventManager applicationEventManager;
        private readonly Settings settings;

        public SynchronizeOnResumeTrigger(IApplicationEventManager applicationEventManager, Settings settings = null)
        {
            this.applicationEventManager = applicationEventManager;
            // Null settings fall back to the 120-second default.
            this.settings = settings ?? new Settings();
        }
        
        public override void Initialize()
        {
            applicationEventManager.Add(this);
        }

        public override void Dispose()
        {
            applicationEventManager.Remove(this);
        }

        public void OnApplicationResume(TimeSpan inactivity)
        {
            // A resume is skipped if a sync is already running. For example, 150 s away with a
            // threshold of 120 starts a sync, but exactly 120 s does not, because the comparison
            // is strict.
            if (!Synchronizer.IsSynchronizing && inactivity.TotalSeconds > settings.intervalThreshold)
            {
                Debug.Log($"{GetType().Name} sync {Synchronizer.GetType()} after sleep time {inactivity.TotalSeconds}s > {settings.intervalThreshold}s");
                // The task is not awaited, and a cancellation becomes a result instead of an
                // exception.
                Synchronizer.Synchronize().SuppressCancellationThrow();
            }
        }
    }
}
