/*
 * Plays an achievement's sound when the menu view requests its audio thumbnail. It prefers an
 * IAchievementAudioPlayer component on the achievement. Failing that, it plays the achievement's
 * Audio clip on the camera at volume 0.4, and otherwise only logs the guid.
 */
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementAudioPlayer : IInitializable, System.IDisposable
    {
        [Inject] private AchievementMenuViewManager viewManager;
        [Inject] private IAchievementManager manager;

        public void Dispose()
        {
            viewManager.onAudioThumbnailRequest -= OnAudioRequest;
        }

        public void Initialize()
        {
            viewManager.onAudioThumbnailRequest += OnAudioRequest;
        }

        private void OnAudioRequest(IAchievement a)
        {
            var audioPlayer = a.GetComponent<IAchievementAudioPlayer>();
            if (audioPlayer != null)
            {
                audioPlayer.Play();
            }
            else if (a.Audio)
            {
                SoundMgr.PlaySoundOnCam(a.Audio, 0.4f);
            }
            else
            {
                Debug.Log("Impossible to play sound of achievement " + a.Guid);
            }
        }
    }
}
