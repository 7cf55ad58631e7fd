/*
 * Specialises the generic controller for sandbox activities, whose progression carries
 * achievements. Load also hands the progression to the achievement saver and subscribes to
 * achievement events. Each accomplished achievement saves the progression, and each save also
 * updates the hub's star count. Stars are computed from the achievement ratio and time spent, and
 * both GetState and the hub update keep the higher of the stored and computed values. On exit, the
 * subscription is dropped before the base class saves and reports.
 */
using System.Linq;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.Achievements;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Achievements.Adapter;
using TalreLin.School.Core.Curriculum;
using Zenject;

namespace TalreLin.School.Core.Activities.Sandbox
{
	public abstract class ActivitySandboxController<C> : ActivityController<ActivitySandboxProgression, C>, IConfigurable<C>
		where C : ActivitySandboxConfig, new()
	{
		[Inject] protected IAchievementManager  achievementManager;
		[Inject] protected AchievementSaver achievementSaver;

		[InjectOptional][SerializeField] private ActivitySandboxSettings settings;

		protected override void Initialize()
		{
			base.Initialize();

			if(configs.Count > 0)
			{
				// Only the first parsed row is applied. An empty list skips Configure, but quiz
				// navigation is still hidden.
				Configure(configs[0]);
			}

			// Hide quiz navigation buttons
			var quizConfigNavigationView = FindObjectOfType<ActivityQuizConfigNavigationView>();
			if (quizConfigNavigationView != null)
			{
				quizConfigNavigationView.gameObject.SetActive(false);
			}
		}

		protected override void Load() {
			base.Load();
			// This must follow base.Load, which replaces the progression through SetState;
			// otherwise the saver would hold the old object.
			achievementSaver.Initialize(progression);
			achievementManager.onAchievementAccomplished += OnAchievementAccomplished;
		}

		void OnAchievementAccomplished(IAchievement _a)
		{
			SaveProgression();
		}

		protected override void SaveProgression()
		{
			base.SaveProgression();
			SaveHubStatus();
		}

		protected override void OnExitGameApp()
		{
			// Unsubscribing first stops an achievement from triggering a save after the exit save.
			achievementManager.onAchievementAccomplished -= OnAchievementAccomplished;

			base.OnExitGameApp();
		}

		void SaveHubStatus()
		{
			// You only want to add stars if progress is trackable
			if (!isDefaultConfig && statusManager.Status.InActivity && statusManager.Status.CurrentActivity.IsTrackable())
			{
				// You want to always keep the best number of stars
				int stars = statusManager.GetActivityStars( GetActivityName() );
				// Stars never go down: with 2 stored and 1 computed, 2 is kept.
				statusManager.SetActivityStars(GetActivityName(), Mathf.Max(stars , GetStarsFromAchievements()), false);
			}
		}

		int GetStarsFromAchievements()
		{
			int achievementCount = progression.Achievements.Count;
			int accomplishedCount = progression.Achievements.Count(a=> a.Value.accomplished);
			// Counts both the stored time and this session's time, so 100 s stored plus 20 s
			// elapsed compares 120 s against the threshold.
			bool hasStayedLongEnough = timeAccumulated + timeTracker.Elapsed.TotalSeconds >= settings.threeStarZeroAchievementStayTime;
			var twoStarsThreshold = settings.twoStarsAchievementProgressionThreshold;
			var threeStarsThreshold = settings.threeStarsAchievementProgressionThreshold;
			return SandboxUtility.GetStarsFromAchievements(achievementCount, accomplishedCount, hasStayedLongEnough, twoStarsThreshold, threeStarsThreshold);
		}

		public override ActivitySandboxProgression GetState()
		{
			// The base call updates the name and time; the stars are then raised to the computed
			// value if it is higher.
			base.GetState();
			progression.name = GetActivityName();
			progression.stars = Mathf.Max(progression.stars, GetStarsFromAchievements());
			return progression;
		}
		
		protected override void InformReport( ref VALROVIA.Backend.UserBackend.ActivityReport activityReport, ActivitySandboxProgression state )
		{
			// The report carries the reduced achievement map in place of the base class's empty
			// hook.
			activityReport.achievements = state.ToReducedMap();
		}
	}
}
