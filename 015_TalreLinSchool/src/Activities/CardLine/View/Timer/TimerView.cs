/*
 * Drives a countdown widget: Run arms it, and Update advances elapsed time each frame while
 * running, redraws a radial fill and a whole-second label, and raises End when the countdown
 * reaches its duration. When the remaining fraction drops below warningPhase, a bounce coroutine
 * starts, and its handle is kept in warning so it is not restarted every frame. SpawnAnimation and
 * DestroyAnimation are coroutines that scale the widget in and out. SpawnAnimation also overwrites
 * duration, so Run should come after it.
 */
using TalreLin.School.Utilities;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.View.Timer
{
    public class TimerView : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField]
        private Image fill;
        [SerializeField]
        private Text text;
        [Header("Parameters")]
        [SerializeField]
        private float duration;
        [SerializeField]
        private float elapsed;
        [SerializeField]
        private bool running;
        [Range(0f, 1f)]
        [SerializeField]
        private float warningPhase;

        [SerializeField] private float warningAmplitude = 0.5f;
        [SerializeField] private float warningSpeed = 2f;
        private Coroutine warning;

        public Action<TimerView> Start;
        public Action<TimerView> End;

        /// <summary>
        /// Resets elapsed and clears the stored warning handle so the new run can start its own
        /// bounce; Start listeners are invoked only after this state is set.
        /// </summary>
        public void Run(float duration)
        {
            this.duration = duration;
            running = true;
            elapsed = 0f;
            warning = null;
            if (Start != null)
                Start.Invoke(this);
        }

        public bool Finished()
        {
            if (!running)
                return true;
            return elapsed > duration;
        }

        public void Update()
        {
            if (running)
            {
                // Clamping makes elapsed land exactly on duration, which the equality test below
                // relies on to end the run and invoke End.
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0f, duration);
                if (elapsed == duration)
                {
                    running = false;
                    warning = null;
                    if (End != null)
                        End.Invoke(this);
                }
                // A warningPhase of 0 disables the warning. With 0.25 and a duration of 20, the
                // bounce starts once less than 5 seconds remain and runs while elapsed stays below
                // duration.
                if (warningPhase != 0f
                    && warningPhase > (duration - elapsed) / duration
                    && warning == null)
                {
                    warning = StartCoroutine(AnimationUtils.Bounce(transform, this.warningAmplitude, this.warningSpeed, () => elapsed < duration, true));
                }
                fill.fillAmount = (duration - elapsed) / duration;
                // Ceil shows 3 for 2.1 remaining seconds, so the label reads 0 only when the time
                // is fully spent.
                text.text = Mathf.Ceil(duration - elapsed).ToString();
            }
        }

        public IEnumerator SpawnAnimation(float duration, float timerDuration)
        {
            fill.fillAmount = 1f;
            text.text = (timerDuration).ToString();
            this.duration = duration;
            // The first half of the duration grows the scale from 0.5 to 1.5, and the second half
            // settles from the current scale down to 1 with a bounce.
            yield return StartCoroutine(AnimationUtils.Scale(transform, 0.5f, 1.5f, duration * 0.5f, VALROVIA.Core.Math.Ease.CircOut, VALROVIA.Core.Math.Ease.CircOut, VALROVIA.Core.Math.Ease.CircOut));
            yield return StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, 1f, duration * 0.5f, VALROVIA.Core.Math.Ease.BounceOut, VALROVIA.Core.Math.Ease.BounceOut, VALROVIA.Core.Math.Ease.BounceOut));
        }

        public IEnumerator DestroyAnimation(float duration, bool destroy)
        {
            // The widget shrinks to 0.2 over a fifth of the given duration, then is either
            // destroyed or stopped and deactivated.
            yield return StartCoroutine(AnimationUtils.Scale(transform, transform.localScale.x, 0.2f, duration * 0.2f, VALROVIA.Core.Math.Ease.CircIn, VALROVIA.Core.Math.Ease.CircIn, VALROVIA.Core.Math.Ease.CircIn));
            if (destroy)
                Destroy(gameObject);
            running = false;
            gameObject.SetActive(false);
        }
    }
}
