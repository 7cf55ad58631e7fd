/*
 * Shows or hides a View and then waits a set time, so each awaited step lasts the configured
 * duration however the view animates.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using valrovia.ViewSystem;

namespace TalreLin.Transitions
{
    public class ViewTransitioner : MonoTransitioner
    {
        [SerializeField] private View view;

        [SerializeField] private float introDuration = 0.3f;

        [SerializeField] private float outroDuration = 0.3f;

        public override async UniTask Intro(CancellationToken cancellationToken = default)
        {
            view.SetVisible(true);
            // The wait uses this component's destroy token, so destroying the component cancels
            // the delay. The caller's token is not passed to the delay. The wait runs on scaled
            // time.
            await UniTask.Delay(TimeSpan.FromSeconds(introDuration), ignoreTimeScale: false,
                delayTiming: PlayerLoopTiming.Update, cancellationToken: this.GetCancellationTokenOnDestroy());
        }

        public override async UniTask Outro(CancellationToken cancellationToken = default)
        {
            view.SetVisible(false);
            await UniTask.Delay(TimeSpan.FromSeconds(outroDuration), ignoreTimeScale: false,
                delayTiming: PlayerLoopTiming.Update, cancellationToken: this.GetCancellationTokenOnDestroy());
        }
    }
}
