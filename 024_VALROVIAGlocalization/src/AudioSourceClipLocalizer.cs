/*
 * Restarts an AudioSource after localization swaps its clip. Before localizing, it records whether
 * the source is playing or set to play on awake, and after localizing it calls Play if that was
 * true and the source has stopped.
 */
using UnityEngine;

namespace VALROVIA.Glocalization
{
    public class AudioSourceClipLocalizer : MonoBehaviour, ILocalizerCallbackReceiver
    {
        private AudioSource audioSource;
        
        private bool initialized;
        private bool wasPlaying;

        public void OnBeforeLocalize(Glocale locale, Localizer localizer, LocalizationManager localizationManager)
        {
            // The search runs only once, on the first callback, and takes the container of the
            // first AudioClip field. If there is no such field or its container is not an
            // AudioSource, audioSource stays null and both callbacks do nothing.
            if (!initialized) {
                foreach (var field in localizer.LocalizedFields) {
                    if (field.FieldType != typeof(AudioClip))
                        continue;

                    audioSource = field.Container as AudioSource;
                    
                    break;
                }

                initialized = true;
            }

            if (audioSource) {
                wasPlaying = audioSource.isPlaying || audioSource.playOnAwake;
            }
        }

        public void OnAfterLocalize(Glocale locale, Localizer localizer, LocalizationManager localizationManager)
        {
            if (!audioSource)
                return;

            // Play is skipped when the source is still playing, so it is not restarted from the
            // beginning.
            if (wasPlaying && !audioSource.isPlaying) {
                audioSource.Play();
            }
        }
    }
}
