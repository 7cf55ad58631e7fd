/*
 * Fades a CanvasGroup's alpha toward 1 or 0 when a view is shown or hidden, and sets the final
 * state directly on initialization. Each new request stops the running fade and starts from the
 * current alpha, so a reversal mid-fade continues smoothly. A Canvas on the same object, if
 * present, is enabled before a fade in and disabled only after a fade out ends.
 */
using System.Collections;
using valrovia.ViewSystem;
using UnityEngine;

namespace TalreLin.Views.Spinners
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupViewAnimator : ViewHandler, IViewInitializer
    {
        [SerializeField] float duration = 0.4f;
        [SerializeField] AnimationCurve animationCurve = AnimationCurve.Linear(0, 0, 1, 1);

        private Coroutine animationRoutine;

        /// <summary>
        /// Returns right after starting the fade, so code iterating this enumerator does not wait
        /// for the fade to finish.
        /// </summary>
        public override IEnumerator SetVisibleAnimation(bool visible)
        {
            if (animationRoutine is object)
            {
                StopCoroutine(animationRoutine);
                animationRoutine = null;
            }
            animationRoutine = StartCoroutine(FadeCanvasAnimation(visible));
            yield break;
        }

        private IEnumerator FadeCanvasAnimation(bool visible)
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            var canvas = GetComponent<Canvas>();

            var from = canvasGroup.alpha;
            var to = visible == true ? 1 : 0;
            // Scales the time by the remaining distance: fading in from alpha 0.5 with duration
            // 0.4 takes 0.2 seconds, and at the target already it is 0 and the loop is skipped.
            var duration = Mathf.Abs(to - from) * this.duration;
            if (visible == true && canvas != null)
            {
                canvas.enabled = true;
            }

            float elapsed = 0;
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0, duration);
                canvasGroup.alpha = Mathf.Lerp(from, to, animationCurve.Evaluate(elapsed / duration));
                yield return null;
            }

            if (visible == false && canvas != null)
            {
                canvas.enabled = visible;
            }
        }

        public void Initialize(bool visible)
        {
            var canvasGroup = GetComponent<CanvasGroup>();
            var canvas = GetComponent<Canvas>();

            canvasGroup.alpha = visible == true ? 1 : 0;
            if (canvas != null)
            {
                canvas.enabled = visible;
            }
        }
    }
}
