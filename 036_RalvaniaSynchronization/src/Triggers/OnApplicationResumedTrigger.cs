/*
 * Starts a synchronization whenever the application comes back from pause, unless the trigger has
 * been disposed or the active scene's name is on the block list. The run is fire-and-forget and
 * uses a token that Dispose cancels; that cancellation is swallowed.
 */
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Ralvania.Synchronization.Triggers
{
    public class OnApplicationResumedTrigger : SynchronizationTrigger
    {
        private readonly CancellationTokenSource disposeCancellation = new CancellationTokenSource();
        private readonly CompositeDisposable eventSubscriptions = new CompositeDisposable();
        private readonly List<string> preventTriggerScenes = new List<string>();
        
        public OnApplicationResumedTrigger(IEnumerable<string> blackList)
        {
            preventTriggerScenes.AddRange(blackList);
        }

        public override void Initialize()
        {
            //This will trigger events from applicationPause, usually happens on mobile and while using
            //remote connect(mirroring) to unity.
            Observable.EveryApplicationPause().Subscribe(OnApplicationPause).AddTo(eventSubscriptions);
        }

        private void OnApplicationPause(bool paused)
        {
            OnApplicationPauseAsync(paused).Forget();
        }

        private async UniTaskVoid OnApplicationPauseAsync(bool paused)
        {
            // Only the resume edge, where paused is false, leads to a sync.
            if (paused)
            {
                return;
            }

            if (disposeCancellation.IsCancellationRequested)
            {
                return;
            }

            // An exact, case-sensitive match against the scene names given at construction.
            if (preventTriggerScenes.Contains(SceneManager.GetActiveScene().name))
            {
                return;
            }

            Debug.Log($"{nameof(OnApplicationResumedTrigger)} triggering {Synchronizer.GetType()}");
            // Uses the Synchronize extension, so the run starts from the synchronizer's current
            // State.
            await Synchronizer.Synchronize(disposeCancellation.Token).SuppressCancellationThrow();
        }

        public override void Dispose()
        {
            // Unsubscribing first stops new resume events before any in-flight run is cancelled.
            eventSubscriptions.Dispose();
            disposeCancellation.Cancel();
            disposeCancellation.Dispose();
        }
    }
}
