/*
 * Drives the feedback shown when achievements are accomplished, and shows an error when an
 * unaccomplished one is requested. Initialize subscribes to both events, instantiates the
 * all-accomplished feedback player once, caches the main camera and loads the accomplished clip
 * from Resources. Dispose unsubscribes and unloads that clip. On each accomplishment a particle
 * prefab is spawned where the player last pointed and the clip plays. The all-accomplished
 * feedback plays once every achievement is done.
 */
using System.Linq;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementFeedbackController : IInitializable, System.IDisposable
    {
        [Inject] private IInstantiator instantiator;
        [Inject] private IAchievementManager achievementManager;
        [Inject] private AchievementMenuViewManager achievementViewManager;
        [Inject] private AchievementAdapterSettings settings;
        [InjectOptional] private ErrorNotifier errorNotifier;

        private FeedbackPlayer allAccomplished;
        private Camera camera;
        private AudioClip accomplishedAudioClip;

        public void Initialize()
        {
            achievementManager.onAchievementAccomplished += OnAchievementAccomplished;
            // Instantiated through Zenject so the prefab's components receive injection; this
            // single instance is reused for every full completion.
            allAccomplished = instantiator.InstantiatePrefabForComponent<FeedbackPlayer>(settings.allAccomplishedPrefab);
            allAccomplished.transform.position = Vector3.zero;
            allAccomplished.transform.localScale = Vector3.one;
            achievementViewManager.onAchievementRequest += OnAchievementRequest;

            // Cached once; the accomplishment handler uses it both to convert screen positions to
            // world space and as the point where the clip plays.
            camera = Camera.main;

            // Resources.Load gives null when no clip exists at the configured path; the checks
            // before playback and unloading handle that case.
            accomplishedAudioClip = Resources.Load<AudioClip>(settings.accomplishedAudioClip);
        }

        private void OnAchievementRequest(IAchievement achievement)
        {
            // errorNotifier is injected optionally, so the error only appears when one is bound.
            if (!achievement.Accomplished && errorNotifier)
                errorNotifier.DisplayError();
        }

        public void Dispose()
        {
            achievementManager.onAchievementAccomplished -= OnAchievementAccomplished;
            achievementViewManager.onAchievementRequest -= OnAchievementRequest;
            if (accomplishedAudioClip)
                Resources.UnloadAsset(accomplishedAudioClip);
        }

        private void OnAchievementAccomplished(IAchievement achievement)
        {
            // The mouse position is the default, and the first touch replaces it when any touch is
            // active. Depth is then forced to 0 so the effect lies on the z = 0 plane.
            Vector3 touchPos = camera.ScreenToWorldPoint(Input.mousePosition);
            if (Input.touchCount > 0)
            {
                touchPos = camera.ScreenToWorldPoint(Input.GetTouch(0).position);
            }
            touchPos.z = 0;

            var accomplished = Object.Instantiate(settings.accomplishedPrefab, touchPos, Quaternion.identity);
            accomplished.transform.position = touchPos;
            accomplished.transform.localScale = Vector3.one;

            int achievementCount = achievementManager.Achievements.Count();
            var accomplishedCount = achievementManager.Achievements.Where(a => a.Accomplished).Count();

            if (accomplishedAudioClip)
                AudioSource.PlayClipAtPoint(accomplishedAudioClip, camera.transform.position);

            // The count check stops an empty list from matching 0 == 0; e.g. with 5 achievements,
            // 5 accomplished plays the feedback and 4 does not.
            if (achievementCount > 0 && achievementCount == accomplishedCount)
                allAccomplished.Play();
        }
    }
}
