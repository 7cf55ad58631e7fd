/*
 * Pauses the date-time simulation while the user works the date or time views or presses the
 * play/pause button, and can add grain noise and chromatic aberration as a visual cue. Each start
 * of an interaction pushes a pause and the effects, and each end pops them. DateTimeManager and
 * ImageEffectManager therefore receive push/pop pairs that can nest, for example a drag made while
 * the button already holds a pause.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Activities.Time_MiniGame.View.DateTime
{
    public class DateTimePauseViewManager : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField]
        private ImageEffectManager imageEffectManager;

        [SerializeField]
        private Activities.Time_MiniGame.DateTime.DateTimeManager dateTimeManager;

        [SerializeField]
        private TwoStateButton playPauseButton;

        [SerializeField]
        private TimeView timeView;

        [SerializeField]
        private DateView dateView;

        [Header("Parameters")]
        [SerializeField]
        private float pauseGrainIntensityMax = 1.0f;

        [SerializeField]
        private float pauseChromaticAberration = 0.25f;

        [SerializeField]
        private float pauseChromaticAberrationDuration = 0.2f;

        [SerializeField]        
        private bool noiseEnabledOnUIPause = true;

        /// <summary>
        /// The play/pause button is subscribed only when assigned, but both views must be assigned,
        /// or Start throws a NullReferenceException.
        /// </summary>
        public void Start()
        {
            if (playPauseButton)
            {
                playPauseButton.StateChange += OnPlayPauseStateChange;
            }

            timeView.DateTimeChangeStart += OnDateTimeChangeStart;
            dateView.DateTimeChangeStart += OnDateTimeChangeStart; 

            timeView.DateTimeChangeEnd += OnDateTimeChangeEnd;
            dateView.DateTimeChangeEnd += OnDateTimeChangeEnd;
        }

        /// <summary>
        /// Only the exact strings "Play" and "Pause" are handled: "Play" pushes a pause and "Pause"
        /// pops one, and any other state does nothing.
        /// </summary>
        private void OnPlayPauseStateChange(string state)
        {
            if (state == "Play")
            {
                dateTimeManager.PushPause();
                if(noiseEnabledOnUIPause)
                {
                    imageEffectManager.PushNoise(pauseGrainIntensityMax);
                    imageEffectManager.PushChromaticAberration(pauseChromaticAberration, pauseChromaticAberrationDuration);
                }
            }
            else if (state == "Pause")
            {
                dateTimeManager.PopPause();
                if(noiseEnabledOnUIPause)
                {
                    imageEffectManager.PopNoise();
                    imageEffectManager.PopChromaticAberration();
                }
            }
        }

        private void OnDateTimeChangeStart(System.DateTime dt)
        {
            dateTimeManager.PushPause();
            // Keep noiseEnabledOnUIPause unchanged between a start and its end, so each effect
            // push gets its matching pop.
            if(noiseEnabledOnUIPause)
            {
                imageEffectManager.PushNoise(pauseGrainIntensityMax);
                imageEffectManager.PushChromaticAberration(pauseChromaticAberration, pauseChromaticAberrationDuration);
            }
        }

        private void OnDateTimeChangeEnd(System.DateTime dt)
        {
            dateTimeManager.PopPause();
            if(noiseEnabledOnUIPause)
            {
                imageEffectManager.PopNoise();
                imageEffectManager.PopChromaticAberration(pauseChromaticAberrationDuration);
            }
        }
    }
}
