/*
 * Base for login screens. Play logs an analytics event, waits the configured delay, shows the
 * view, and then waits until a subclass calls Complete, which hides the view and sets the flag.
 * The component's own token source cancels these waits when the object is destroyed. The generic
 * subclass gives typed access to the view.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.Analytics;
using UnityEngine;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Login.Controllers
{
    public abstract class ScreenController : MonoBehaviour, IScreenFlowController
    {
        [SerializeField] protected float delay = 0;
        [SerializeField] protected View screen;

        [Inject]
        private IAnalytics analytics;

        protected bool complete;

        protected readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        public virtual async UniTask Play(CancellationToken cancellationToken = default)
        {
            analytics.LogEvent("Display LoginAccess Screen", new Dictionary<string, object>()
            {
                { "screen_name", screen.name }
            });

            complete = false;
            // Both waits use the component's own token. The caller's cancellationToken is not
            // passed to them.
            await UniTask.Delay(TimeSpan.FromSeconds(delay), cancellationToken: cancellationTokenSource.Token);
            await screen.SetVisibleAsync(true).ToUniTask(this);
            // Checks the flag every frame until Complete sets it.
            await UniTask.WaitUntil(() => complete, cancellationToken: cancellationTokenSource.Token);
        }

        protected void Complete()
        {
            Debug.Log($"{GetType()} complete");
            screen.SetVisible(false);
            complete = true;
        }

        /// <summary>
        /// Cancelled before disposal, so a Play still waiting is cancelled through it.
        /// </summary>
        private void OnDestroy()
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
    }

    public abstract class ScreenController<T> : ScreenController where T : View
    {
        /// <summary>
        /// Returns null when the serialized view is not a T.
        /// </summary>
        protected T Screen => screen as T;
    }
}
