/*
 * Progress gauge for the hacking activity: a fill image plus a localized percentage label.
 * SetProgression writes both at once; SetProgressionAsync tweens toward a target through
 * SetProgression. Shake jolts the gauge, reusing a single tween.
 */
using DG.Tweening;
using TalreLin.AccountServices.Localization;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.School.Activities.Priority_Quiz.ExpressionHack.View
{
    public class HackProgressView : valrovia.ViewSystem.View
    {
        [SerializeField]
        private Image progressionBar;
        [SerializeField]
        private float duration = 0.5f;
        [SerializeField]
        private Text text;

        #region Debug Fields
        [Header("Debug")]
        [SerializeField]
        private float debugProgression = 0f;
        #endregion

        Tween progressionAnimation;
        Tween shake;

        public float GetProgression()
        {
            return progressionBar.fillAmount;
        }

        public void SetProgression(float progression)
        {
            // The value is clamped to 0–1 before use, so the fill and label never go outside 0 to
            // 100 percent; 0.456 shows as 46.
            progression = Mathf.Clamp(progression, 0, 1);
            progressionBar.fillAmount = progression;
            text.text = LegacyLocalizationManager.Get("School.Hacking.Progression", Mathf.RoundToInt(progression * 100));
        }

        public void SetProgressionAsync(float progression)
        {
            if (progressionAnimation != null)
            {
                progressionAnimation.Kill();
            }
            // A running tween is killed first, so only one animation writes to the bar; the tween
            // starts from the current fill amount and eases out over duration.
            progressionAnimation = DOTween
                .To(GetProgression, SetProgression, progression, duration)
                .SetEase(Ease.OutCubic);
                
        }

        #region Unity Editor
        void OnValidate()
        {
            // Moving the debug slider in the inspector animates the bar to that value.
            SetProgressionAsync(debugProgression);
        }
        #endregion

        #region Animation

        /// <summary>
        /// Shakes gauge
        /// </summary>
        public Tween Shake()
        {
            // A single shake tween is kept and restarted on each call.
            if (shake != null)
            {
                shake.Restart();
            }
            else
            {
                // Shakes the anchored position for 0.5 seconds with strength 10, vibrato 10 and
                // randomness 90.
                shake = GetComponent<RectTransform>().DOShakeAnchorPos(0.5f, 10, 10, 90, false);

                shake
                    .OnKill(() =>
                    {
                        shake = null;
                    });
            }

            return shake;
        }
        #endregion
    }
}
