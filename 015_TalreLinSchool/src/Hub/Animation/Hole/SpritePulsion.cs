/*
 * Animates a SpriteRenderer's alpha, either looping between alphaMin and alphaMax or fading once
 * when pulsing stops. Update compares the pulsion flag with pulsionOld and, on each change, stops
 * running coroutines and starts either AlphaPulsion or AlphaAnimation. Pulse and Depulse only set
 * fields, so the effect starts on the next Update. The pulsing flag is set when an animation
 * starts and cleared when a fade finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Hub.Animation.Hole {
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpritePulsion : MonoBehaviour {
        public float duration = 1.0f;
        public float alphaMax = 1;
        public bool fadeOut = true;
        public bool fadeOutDeactivation = true;
        
        public bool pulsion;
        public bool pulsionOld;
        public float pulsionDelay;
        public float alphaMin;
        public bool reactivateOnEnable;

        private float originalAlpha;
        [SerializeField] private SpriteRenderer sprite;
        private bool pulsing;

        public void Start() {
            // Replaces any serialized reference with the component on this object.
            sprite = this.GetComponent<SpriteRenderer>();
            // Captured once, and used as the fade target when fadeOut is false.
            originalAlpha = sprite.color.a;
        }

        public void OnEnable() {
            if (reactivateOnEnable) {
                // Forces pulsion and pulsionOld to differ, so the next Update restarts the
                // animation for the current pulsion value after the object comes back from being
                // disabled.
                pulsionOld = !pulsion;
            }
        }

        public void Update() {
            if (pulsion != pulsionOld) {
                // Keeps one animation running at a time, so a fade never competes with the loop.
                StopAllCoroutines();
                
                if (pulsion) {
                    StartCoroutine(AlphaPulsion());
                } else {
                    if (fadeOut) {
                        // Fades to zero and, if fadeOutDeactivation is set, deactivates the
                        // object, which also ends its coroutines.
                        StartCoroutine(AlphaAnimation(sprite.color.a, 0, duration, fadeOutDeactivation));
                    }
                    else {
                        // Fades back to the alpha the sprite had in Start.
                        StartCoroutine(AlphaAnimation(sprite.color.a, originalAlpha, duration, fadeOutDeactivation));                        
                    }
                }

                pulsionOld = pulsion;
            }
        }

        /// <summary>
        /// If a pulse is already running, pulsion does not change and nothing restarts. The running
        /// loop reads the new alphaMin, alphaMax and duration on its next cycle.
        /// </summary>
        public void Pulse(float alphaMin, float alphaMax, float duration) {
            this.alphaMin = alphaMin;
            this.alphaMax = alphaMax;
            this.duration = duration;
            this.pulsion = true;
        }

        public void Pulse() {
            this.pulsion = true;
        }

        /// <summary>
        /// Its default fadeOut is false, unlike the field's default, so a bare Depulse() returns to
        /// originalAlpha instead of fading to zero.
        /// </summary>
        public void Depulse(bool fadeOut = false, bool fadeOutDeactivation = true) {
            this.fadeOut = fadeOut;
            this.fadeOutDeactivation = fadeOutDeactivation;
            this.pulsion = false;
        }

        public bool IsPulsing() {
            return this.pulsing;
        }

        private IEnumerator AlphaAnimation(float origin, float target, float duration, bool deactivate = false) {
            // The delay applies to every fade; AlphaPulsion starts with no delay.
            yield return new WaitForSeconds(pulsionDelay);
            pulsing = true;
            float elapsed = 0;
            float t = 0;
            // A copy of the whole color, so only alpha changes and the RGB values stay as they
            // were.
            var color = sprite.color;

            while (elapsed < duration) {
                elapsed += Time.deltaTime;
                t = elapsed / duration;
                color.a = Mathf.Lerp(origin, target, t);
                sprite.color = color;
                yield return null;
            }

            if (deactivate) {
                this.gameObject.SetActive(false);
            }

            pulsing = false;
        }

        private IEnumerator AlphaPulsion() {
            pulsing = true;
            float alphaOrigin = sprite.color.a;
            // If the alpha already equals alphaMax exactly, the first cycle holds at alphaMax;
            // otherwise it moves toward alphaMin.
            float alphaTarget = sprite.color.a == alphaMax ? alphaMax : alphaMin;
            bool first = true;
            
            while (true) {
                float elapsed = 0;
                float t = 0;
                
                if (!first) {
                    // Relies on exact equality. Lerp with t at or above 1 returns the target
                    // exactly, so after each cycle the alpha sits on an endpoint. Example: max 1,
                    // min 0.2; alpha 1 gives a cycle from 1 to 0.2, then 0.2 gives a cycle from
                    // 0.2 to 1.
                    alphaOrigin = sprite.color.a == alphaMax ? alphaMax : alphaMin;
                    alphaTarget = alphaOrigin == alphaMax ? alphaMin : alphaMax;
                }
                else {
                    first = false;
                }

                var color = new Color(0, 0, 0, alphaOrigin);

                while (elapsed < duration) {
                    elapsed += Time.deltaTime;
                    t = elapsed / duration;
                    color.a = Mathf.Lerp(alphaOrigin, alphaTarget, t);
                    sprite.color = color;
                    yield return null;
                }
            }
        }
    }
}
