/*
 * Keeps a synchronization status view in step with a synchronizer by copying each state from the
 * synchronizer's state stream to the view. Initialize starts this loop and Dispose cancels it.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Ralvania.Synchronization;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Synchronization.View
{
    public class SynchronizationStatusViewController : global::Zenject.IInitializable, IDisposable
    {
        private readonly ISynchronizer synchronizer;
        private readonly ISynchronizationStatusView statusView;

        private CancellationTokenSource cancellationTokenSource;

        public SynchronizationStatusViewController(ISynchronizer synchronizer,
            ISynchronizationStatusView statusView)
        {
            this.synchronizer = synchronizer;
            this.statusView = statusView;
        }

        public void Initialize()
        {
            cancellationTokenSource = new CancellationTokenSource();
            // Not awaited, so the loop runs in the background until the token is cancelled or the
            // stream ends.
            Synchronize(cancellationTokenSource.Token);
        }
        
        private async UniTask Synchronize(CancellationToken token)
        {
            await synchronizer.StateStream
                .ForEachAwaitAsync(async state =>
                {
                    // Each emitted state is assigned to the view as it arrives; the lambda itself
                    // awaits nothing.
                    statusView.State = state;
                }, token);
        }

        public void Dispose()
        {
            // The null-conditional calls keep Dispose harmless if Initialize never ran.
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
        }
    }
}
