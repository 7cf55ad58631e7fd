/*
 * Plays a transition through an Animator. Each step fires one trigger and then waits a fixed,
 * configured time instead of tracking the animation itself. The awaited task ends when that delay
 * runs out.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions
{
    public class AnimatorTransitioner : MonoTransitioner
    {
        [SerializeField] private Animator animator;

        [SerializeField] private string introTrigger;

        [SerializeField] private string outroTrigger;

        /// <summary>
        /// Seconds Intro waits after firing its trigger. The wait runs on scaled time, so a
        /// timeScale of 0 keeps it open.
        /// </summary>
        [SerializeField] private float introDuration = 0.4f;

        [SerializeField] private float outroDuration = 0.4f;

        public override async UniTask Intro(CancellationToken cancellationToken = default)
        {
            animator.SetTrigger(introTrigger);
            // Cancelling the token ends the wait early, but the triggered animation keeps playing.
            await UniTask.Delay(TimeSpan.FromSeconds(introDuration), ignoreTimeScale: false,
                delayTiming: PlayerLoopTiming.Update, cancellationToken: cancellationToken);
        }

        private TimeSpan GetCurrentStateAnimationDuration()
        {
            return TimeSpan.FromSeconds(animator.GetCurrentAnimatorStateInfo(layerIndex: 0).length +
                                        animator.GetCurrentAnimatorStateInfo(layerIndex: 0)
                                            .normalizedTime);
        }

        public override async UniTask Outro(CancellationToken cancellationToken = default)
        {
            animator.SetTrigger(outroTrigger);
            await UniTask.Delay(TimeSpan.FromSeconds(outroDuration), ignoreTimeScale: false,
                delayTiming: PlayerLoopTiming.Update, cancellationToken: cancellationToken);
        }
    }
}
