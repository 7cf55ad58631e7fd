/*
 * Registers with the application event manager on Start and unregisters on destroy. When the app
 * resumes after a pause longer than pauseInterval, it shows the spinner, re-checks the exploration
 * claim and, if the mode changed while a session is playing, reloads the current profile session.
 */
using System;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using TalreLin.ApplicationEvents;
using TalreLin.Views.Spinners;
using Ralvania.Profiles.Session;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationClaimRefreshController : MonoBehaviour, IApplicationResumeHandler
    {
        [Inject] private IApplicationEventManager applicationEventManager;
        [Inject] private SpinnerView spinnerView;
        [Inject] private IExplorationClaimController explorationClaimController;
        [Inject] private IProfileSessionManager profileSessionManager;
        /// <summary>
        /// Compared in seconds against the inactivity time: with 30, a 45-second pause triggers a
        /// refresh and a 20-second one does not.
        /// </summary>
        [SerializeField] private float pauseInterval = 30f;

        private void Start()
        {
            applicationEventManager.Add(this);
        }

        private void OnDestroy()
        {
            applicationEventManager.Remove(this);
        }

        public void OnApplicationResume(TimeSpan inactivity)
        {
            if (pauseInterval < inactivity.TotalSeconds)
            {
                // Fire-and-forget; the token is cancelled when this object is destroyed.
                Refresh(this.GetCancellationTokenOnDestroy()).Forget();
            }
        }

        private async UniTask Refresh(CancellationToken cancellationToken)
        {
            try
            {
                // All returns true on an empty list, so with no sessions at all nothing is
                // refreshed either.
                if(profileSessionManager.Sessions.All(s => s.PlaySession == null))
                    return;

                spinnerView.SetVisible(true, this);

                // Waits until this object is the first spinner source.
                await UniTask.WaitUntil(() => spinnerView.Sources.First() == this, cancellationToken: cancellationToken);

                var linkedCancellationTokenSource =
                    CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // The 2000 ms limit applies only to the claim refresh; the linked source also
                // cancels on destroy. A timeout is caught inside the claim controller and returns
                // false, so no reload follows.
                linkedCancellationTokenSource.CancelAfterSlim(2000);

                if (await explorationClaimController.Refresh(linkedCancellationTokenSource.Token))
                {
                    // Checks the outer token, so a timeout does not stop this path, but
                    // destruction does.
                    if(cancellationToken.IsCancellationRequested)
                        return;

                    if (profileSessionManager.Sessions.Any(s => s.IsPlaying()))
                    {
                        // The spinner is hidden before the reload.
                        spinnerView.SetVisible(false, this);
                        await profileSessionManager.GetCurrent().Reload();
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early returns and cancellation.
                spinnerView.SetVisible(false, this);
            }
        }
    }
}
