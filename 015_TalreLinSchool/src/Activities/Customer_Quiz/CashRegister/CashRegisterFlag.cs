/*
 * Animates a flag that swings on local z between a hidden and a shown angle, showing a right or a
 * wrong sprite. Show and Hide each stop running coroutines before starting theirs, so the last
 * call wins. Showing the other variant while shown first swings the flag away in half the hide
 * time, then swaps sprites and swings to showAngle. shown tracks whether the last animation
 * started was a show.
 */
using System.Collections;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class CashRegisterFlag : MonoBehaviour
    {

        [SerializeField]
        SpriteRenderer rightFlag, wrongFlag;
        public float hideAngle = 180.0f, hideDuration = 0.3f;
        public float showAngle = 26.0f, showDuration = 0.5f;


        bool shown;

        /// <summary>
        /// Derived from which sprite is enabled, so it reflects the last shown variant even while
        /// hidden.
        /// </summary>
        public bool Right { get { return rightFlag.enabled; } }
        public bool Shown { get { return shown; } }

        public void Start()
        {
            rightFlag.enabled = false;
            wrongFlag.enabled = false;
        }

        public void Show(bool ok = true)
        {
            StopAllCoroutines();
            StartCoroutine(ShowAnimation(ok));
        }

        public void Hide()
        {
            StopAllCoroutines();
            StartCoroutine(HideAnimation());
        }

        public IEnumerator ShowAnimation(bool ok)
        {
            //hide previous one
            if (shown)
            {
                // A hide comes first only when shown and the variant changes; the same variant
                // swings straight from its current angle.
                if ((Right && !ok) ||
                    (!Right && ok))
                {
                    yield return StartCoroutine(HideAnimation(hideDuration / 2.0f));
                }
            }

            //do the show animation
            shown = true;
            // euler keeps the current x and y; only its z is overwritten each frame below.
            var euler = transform.localEulerAngles;
            transform.localEulerAngles = euler;

            rightFlag.enabled = ok;
            wrongFlag.enabled = !ok;

            var duration = showDuration;
            var elapsed = 0.0f;
            var origin = transform.localEulerAngles.z;
            var target = showAngle;
            var ease = Ease.CircIn;

            // elapsed grows by frame time and is clamped to the duration, so the last frame lands
            // exactly on the target. Example: after a hide, the origin is about 180 and the flag
            // swings to 26 over 0.5 s.
            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0, duration);

                var delta = target - origin;
                euler.z = Interpolation.Interpolate(origin, origin + delta, elapsed, duration, ease);
                transform.localEulerAngles = euler;

                yield return null;
            }
        }

        public IEnumerator HideAnimation()
        {
            yield return StartCoroutine(HideAnimation(hideDuration));
        }

        public IEnumerator HideAnimation(float duration)
        {
            // Cleared at the start, so Shown is already false during the hide swing.
            shown = false;

            var euler = transform.localEulerAngles;
            transform.localEulerAngles = euler;

            var elapsed = 0.0f;
            var origin = transform.localEulerAngles.z;
            var target = hideAngle;
            // The hide uses QuartInOut while the show uses CircIn.
            var ease = Ease.QuartInOut;


            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                elapsed = Mathf.Clamp(elapsed, 0, duration);

                var delta = target - origin;
                euler.z = Interpolation.Interpolate(origin, origin + delta, elapsed, duration, ease);
                transform.localEulerAngles = euler;

                yield return null;
            }
        }

    }
}
