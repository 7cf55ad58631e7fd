/*
 * Re-synchronizes the active profile when the app resumes after enough inactivity, and reloads the
 * play session if the sync restores a newer stored state. On resume it checks that the session is
 * playing and that inactivity passed the threshold. CheckConflicts then shows a spinner and waits
 * its turn, and either lets a running sync finish or runs one. If the synchronizer's fault is a
 * profile state conflict, it pauses the session for a full sync. Each sync step has a 5 second
 * timeout, and the spinner stays up for at least one second.
 */
using Cysharp.Threading.Tasks;
using TalreLin.ApplicationEvents;
using TalreLin.Transitions;
using TalreLin.Views.Spinners;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TalreLin.AccountServices.Profiles
{
    public class ProfileSyncStorageOnResume : SynchronizationTrigger<IProfile>, IApplicationResumeHandler
    {
        private readonly IApplicationEventManager applicationEventManager;
        private readonly SpinnerView spinnerView;
        private readonly Settings settings;
        private readonly IProfileSessionManager profileSessionManager;

        public ProfileSyncStorageOnResume(IApplicationEventManager applicationEventManager
            , SpinnerView spinnerView
            , IProfileSessionManager profileSessionManager
            , ITransitioner transitioner
            , Settings settings = null)
        {
            this.applicationEventManager = applicationEventManager;
            this.spinnerView = spinnerView;
            this.profileSessionManager = profileSessionManager;
            // Without injected settings, the threshold defaults to 5 seconds.
            this.settings = settings ?? new Settings();
        }
    
        public override void Initialize()
        {
            // Registers for resume callbacks; Dispose removes the registration.
            applicationEventManager.Add(this);
        }
        
        public void OnApplicationResume(TimeSpan inactivity)
        {
            // We will only try to sync on resume if the session is currently playing
            if (profileSessionManager.IsPlaying(Synchronizer.Entity) && inactivity.TotalSeconds > settings.inactivityTimeBeforeTrigger)
            {
                // CheckConflicts is not awaited, so this callback returns at once. With the
                // default of 5, exactly 5 seconds of inactivity does not trigger it, but 5.1
                // seconds does.
                CheckConflicts();
            }
        }

        /// <summary>
        /// True when the stored fault is an exception whose inner exception is a
        /// ProfileStateSynchronizationException. A null fault or a fault that is not an Exception
        /// gives false.
        /// </summary>
        private bool IsSolvableConflict() => (Synchronizer.Fault as Exception)?.InnerException is
            ProfileStateSynchronizationException;

        private CancellationTokenSource cancellationTokenSource;
        private async UniTask CheckConflicts()
        {
            var watch = Stopwatch.StartNew();
            
            try
            {
                var session = profileSessionManager.GetOrCreate(Synchronizer.Entity);
                
                cancellationTokenSource = new CancellationTokenSource();
                cancellationTokenSource.CancelAfterSlim(5000); // 5s timeout as a precaution
                
                spinnerView.SetVisible(true, this);
                // Waits until this trigger is the first source registered on the spinner. If that
                // takes longer than the 5 second timeout, WaitUntil throws and the outer catch
                // logs the cancellation.
                await UniTask.WaitUntil(() => spinnerView.Sources.First() == this, cancellationToken: cancellationTokenSource.Token);

                if (cancellationTokenSource.IsCancellationRequested) return;

                if (Synchronizer.IsSynchronizing)
                {
                    // A sync that is already running is waited on instead of starting a second
                    // one.
                    await UniTask.WaitUntil(() => ! Synchronizer.IsSynchronizing, cancellationToken: cancellationTokenSource.Token);
                }
                else if (!IsSolvableConflict())
                {
                    try
                    {
                        if (cancellationTokenSource.IsCancellationRequested) return;
                        // SuppressCancellationThrow turns a timeout into a normal return, so only
                        // other exceptions reach the catch, which logs them and carries on.
                        await Synchronizer.Synchronize(cancellationTokenSource.Token).SuppressCancellationThrow();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(new Exception($"Unexpected exception: {e.Message}", e));
                    }
                }

                if (cancellationTokenSource.IsCancellationRequested) return;

                // Only if the sync attempt above was successful we will look for possible merge conflicts
                if (IsSolvableConflict() && session.IsPlaying())
                {
                    try
                    {
                        // Pause to ensure that a full synchronization is done instead of reloading the session
                        session.PlaySession.Pause();
                        
                        // A fresh source gives the conflict sync a full 5 seconds of its own, no
                        // matter how long the steps above took.
                        cancellationTokenSource = new CancellationTokenSource();
                        cancellationTokenSource.CancelAfterSlim(5000); // 5s timeout as a precaution
                        if (await Synchronizer.Synchronize(cancellationTokenSource.Token) == SynchronizationState.Restored)
                        {
                            Debug.Log($"===> {nameof(ProfileSyncStorageOnResume)} for {Synchronizer.GetType().Name}: restoring a newer version, reload session");
                            // The spinner is hidden before Reload starts.
                            spinnerView.SetVisible(false, this);
                            await session.Reload();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(new Exception($"Unexpected exception: {e.Message}", e));
                    }
                    finally
                    {
                        // Resumes the session whether the sync succeeded, failed or timed out.
                        session.PlaySession.Resume();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Debug.Log($"{GetType().Name} {nameof(CheckConflicts)} cancelled");
            }
            finally
            {
                if (spinnerView.Visible)
                {
                    // Keeps the spinner up for at least one second in total: with 300 ms elapsed
                    // it waits 700 ms, and with 1500 ms elapsed the negative value clamps to 0.
                    await UniTask.Delay(Mathf.RoundToInt(Mathf.Max(0, (Mathf.Min(1000, 1000 - watch.ElapsedMilliseconds)))));
                    spinnerView.SetVisible(false, this); 
                }
                
                watch.Stop();
            }
        }
    
        public override void Dispose()
        {
            // Only a source that has not yet been cancelled is cancelled and disposed here.
            if (cancellationTokenSource != null && !cancellationTokenSource.IsCancellationRequested)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
            }
            applicationEventManager.Remove(this);
        }
        
        [Serializable]
        public class Settings
        {
            /// <summary>
            /// Whole seconds, compared against the inactivity reported on resume.
            /// </summary>
            [Tooltip("Inactivity time required to trigger")]
            public int inactivityTimeBeforeTrigger = 5;
        }
    }
}
