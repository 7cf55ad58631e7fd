/*
 * Draws one heart whose mask fill shows its health, animating fill changes and optionally emitting
 * particles when health drops. Like the counter, it polls its public health field each frame and
 * applies any change through SetHealth. It also provides the spawn and destroy animations that the
 * counter starts on it.
 */
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.View.Heart {
    public class HeartView : MonoBehaviour {

        [Header("Dependencies")]
        [SerializeField] private RectTransform content;
        [SerializeField] private Image mask;
        [SerializeField] private ParticleSystem particles;
        [Header("Parameters")]
        [SerializeField] private bool animated;
        [SerializeField] private bool animatedParticles;
        [SerializeField] private float fullHealthAnimationDuration = 1.0f;
        [Range(0.0f, 1.0f)] public float health;
        private float healthOld;

        public void Start() {
            SetHealth(health, false);
        }

        public void Update() {
            UpdateHealth();
        }

        void UpdateHealth() {
            if (health != healthOld) {
                SetHealth(health, animated);
            }
        }

        public void SetHealth(float health, bool animate = false) {
            this.health = Mathf.Clamp(health, 0.0f, 1.0f);

            // Without animation, or with no change, the fill is set at once; otherwise any running
            // animation is stopped and a new one starts from the current fill.
            if (!animate || health == healthOld) {
                mask.fillAmount = health;
            }
            else {
                StopAllCoroutines();
                StartCoroutine(HealthAnimation(health, healthOld, fullHealthAnimationDuration));
            }

            healthOld = health;
        }

        System.Collections.IEnumerator HealthAnimation(float health, float healthOld, float duration) {
            float elapsed = 0.0f;
            float origin = mask.fillAmount;
            float target = health;
            // The duration scales with the size of the change: a drop from 1 to 0.5 with a full
            // duration of 1 second takes 0.5 seconds.
            duration *= Mathf.Abs(health - healthOld);

            // Particles play only for a real decrease, and only when animatedParticles is set.
            if ((healthOld > health) && (Mathf.Abs(healthOld - health) > Mathf.Epsilon) && animatedParticles) {
                particles.Play();
            }

            while (elapsed < duration) {
                // Elapsed is clamped to duration, so the last frame lands exactly on the target.
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0.0f, duration);

                float value = Mathf.SmoothStep(origin, target, elapsed / duration);
                mask.fillAmount = value;

                yield return null;
            }

            particles.Stop();
        }

        public System.Collections.IEnumerator SpawnAnimation(float duration) {
            // Two half-duration scale passes, the second starting from whatever scale the first
            // left on the content.
            yield return StartCoroutine(AnimationUtils.Scale(content, 0.5f, 1.5f, duration * 0.5f, VALROVIA.Core.Math.Ease.ElasticOut, VALROVIA.Core.Math.Ease.ElasticOut, VALROVIA.Core.Math.Ease.ElasticOut));
            yield return StartCoroutine(AnimationUtils.Scale(content, content.localScale.x, 1.0f, duration * 0.5f, VALROVIA.Core.Math.Ease.BounceOut, VALROVIA.Core.Math.Ease.BounceOut, VALROVIA.Core.Math.Ease.BounceOut));
        }

        public System.Collections.IEnumerator DestroyAnimation(float duration, bool destroy) {
            // Drains the fill to 0 in 80% of the time, waits for the particles to finish, then
            // shrinks the content in the remaining 20% and optionally destroys the heart.
            yield return StartCoroutine(HealthAnimation(0.0f, healthOld, duration * 0.8f));
            yield return new WaitWhile(() => particles.particleCount > 0);
            yield return StartCoroutine(AnimationUtils.Scale(content, content.localScale.x, 0.2f, duration * 0.2f, VALROVIA.Core.Math.Ease.BackIn, VALROVIA.Core.Math.Ease.BackIn, VALROVIA.Core.Math.Ease.BackIn));
            if (destroy) Destroy(gameObject);
        }

    }
}
