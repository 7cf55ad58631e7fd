/*
 * Turns a noise effect and a chromatic aberration effect on and off through reference counts, so
 * several callers can each ask for an effect and it stays on until the last of them releases it.
 * Start disables both effects. Noise changes at once through SetNoise, while aberration is
 * animated by a coroutine that eases from the current value to the target over a duration. Each
 * push applies its own value even when other pushes are active. A pop resets the effect only when
 * its count reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using VALROVIA;
using VALROVIA.Core.Math;

/// <summary>
/// THIS MANAGER'S AIM IS TO BE AVAILABLE IN ANY SCENE IN THE PROJECT
/// It doesn't depend (note this switch, it has been widely abused in the current project) on any external script or resources,
/// such as game configurations or smth.
/// Thus, by adding an instance of this script to your object, the programmer declares that he is aware of both - the sides
/// of interaction with this script
/// </summary>
namespace TalreLin.School.Activities.Time_MiniGame.View
{
    public class ImageEffectManager : MonoBehaviour
    {
        #region Dependencies

        [Header("Dependencies")]
        [SerializeField] private NoiseAndScratches noise;
        [SerializeField] private VignetteAndChromaticAberration chromaticAberration;
        #endregion 

        #region Parameters 

        [Header("Parameters")]
        [SerializeField] private float defaultChromaticAberration = .2f;
        [SerializeField] private float defaultChromaticAberrationDuration = .2f;
        [SerializeField] private float defaultGrainIntensityMax = 0.2f;
        #endregion

        /// <summary>
        /// Outstanding pushes for each effect; a pop resets the effect only when its count drops to
        /// zero.
        /// </summary>
        private int noiseStack = 0;
        private int chromaticAberrationStack = 0;

        public void Start()
        {
            noise.enabled = false;
            chromaticAberration.enabled = false;
        }

        public void PushNoise()
        {
            PushNoise(defaultGrainIntensityMax);
        }

        public void PushNoise(float grainIntensityMax)
        {
            noiseStack++;
            SetNoise(grainIntensityMax);
        }

        public void PopNoise()
        {
            noiseStack--;
            // An unmatched pop leaves the count at 0 rather than -1, so the next push brings it to
            // 1 and a single pop turns the effect off again.
            noiseStack = noiseStack < 0 ? 0 : noiseStack;
            if (noiseStack <= 0)
            {
                SetNoise(0);
            }
        }

        public void SetNoise(float grainIntensityMax)
        {
            // A zero intensity disables the component entirely instead of rendering invisible
            // grain; any other value enables it.
            noise.enabled = grainIntensityMax == 0 ? false : true;
            noise.grainIntensityMax = grainIntensityMax;
        }   

        public void PushChromaticAberration(float chromaticAberration, float duration)
        {
            // The latest push always wins for the value, while the count only records how many
            // pops are needed before the effect resets.
            chromaticAberrationStack++;
            SetChromaticAberration(chromaticAberration, duration);
        }

        public void PushChromaticAberration()
        {
            PushChromaticAberration(defaultChromaticAberration, defaultChromaticAberrationDuration);
        }

        public void PopChromaticAberration(float duration)
        {
            chromaticAberrationStack--;
            chromaticAberrationStack = chromaticAberrationStack <= 0 ? 0 : chromaticAberrationStack;
            if (chromaticAberrationStack == 0)
            {
                SetChromaticAberration(0, duration);
            }
        }

        public void PopChromaticAberration()
        {
            PopChromaticAberration(defaultChromaticAberrationDuration);
        }

        public void SetChromaticAberration(float chromaticAberration = 0f, float duration = .2f)
        {
            // Stops any aberration animation still running on this behaviour so only one coroutine
            // writes the value; the new one starts from whatever value the stopped one had
            // reached.
            StopAllCoroutines();
            StartCoroutine(AnimateAberration(duration, chromaticAberration));
        }

        private IEnumerator AnimateAberration(float duration, float target)
        {
            // Enabled up front even when fading to zero, so a fade-out stays visible until its
            // end.
            this.chromaticAberration.enabled = true;
            float elapsed = 0;
            float origin = this.chromaticAberration.chromaticAberration;
            while (elapsed < duration)
            {
                // Clamping makes the last frame land exactly on duration, so the final write
                // equals the target; with a duration of zero or less the loop never runs and the
                // value is left unchanged.
                elapsed = Mathf.Clamp(elapsed + Time.deltaTime, 0, duration);
                float delta = target - origin;
                this.chromaticAberration.chromaticAberration = Interpolation.Interpolate(origin, origin + delta, elapsed, duration, Ease.QuadOut);

                yield return null;
            }
            // The component is disabled only after a fade whose target is exactly zero.
            if (target == 0)
            {
                this.chromaticAberration.enabled = false;
            }
        }
    }
}
