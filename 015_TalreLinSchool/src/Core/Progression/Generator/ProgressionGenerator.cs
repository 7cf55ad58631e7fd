/*
 * A scene component that writes generated progressions for a list of activities into the current
 * profile. Start builds the generator chain, so GenerateAdditiveProgression needs Start to have
 * run first. The coroutine opens the first session of the curriculum and stores each progression's
 * stars and data without saving per item. It yields a frame whenever about 16 ms have passed. At
 * the end it saves status and progression, persists storage, reloads the profile session and
 * raises onGenerationEnd.
 */
using TalreLin.AccountServices.Storage;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Progression.Generator
{
	public class ProgressionGenerator : MonoBehaviour
	{
		[Inject] private ICurriculum curriculum;
		[Inject] private DataStorageManager dataStorageManager;
		[Inject] private IProfileSession profileSession;
		[Inject] private ISyncProfileManager profileManager;
		[Inject] private ConfigManager confManager;
		[Inject] private StatusManager statusManager;
		[Inject] private ProgressionStatusManager progressionStatusManager;
		private ActivityProgressionGenerator progressionGenerator;

		private void Start()
		{
			var sandboxGenerator = new ActivitySandboxProgressionGenerator(confManager);
			var quizGenerator = new ActivityQuizProgressionGenerator(confManager);
			this.progressionGenerator = new ActivityProgressionGenerator(sandboxGenerator, quizGenerator);
		}

		public void GenerateAdditiveProgression(List<IActivityInfo> _activities)
		{
			// Cancels any earlier run partway through. Stars already set by that run are not
			// rolled back.
			StopAllCoroutines();
			StartCoroutine(GenerateAdditiveProgressionCoroutine(_activities));
		}

		public event Action<ProgressionGenerator> onGenerationStart;

		public event Action<ProgressionGenerator, List<ActivityProgression>, List<IActivityInfo>>
			onGenerationEnd;

		public event Action<ProgressionGenerator, List<ActivityProgression>, List<IActivityInfo>>
			onGenerationProgress;

		private IEnumerator GenerateAdditiveProgressionCoroutine(List<IActivityInfo> activityInfos)
		{
			onGenerationStart?.Invoke(this);

			// The stored status version is bumped once per run, before any stars change.
			this.statusManager.Status.version += 1;

			// First() throws if the curriculum has no chapter, theme or session.
			this.statusManager.Status.OpenSession(this.curriculum.Chapters.First().Themes.First().Sessions.First(),
				StatusInfo.FromPath.Main);

			this.statusManager.SaveStatus();

			var activityProgressions = new List<ActivityProgression>();
			// The activities that got a progression, paired by index with activityProgressions.
			var generatedActivities = new List<IActivityInfo>();
			var activityIndex = 0;
			var watch = Stopwatch.StartNew();

			foreach (var progression in progressionGenerator.Generate(activityInfos))
			{
				// The index advances before the null check. This keeps it aligned with the lazy
				// generator, which yields one result per input, null ones included.
				var activityInfo = activityInfos[activityIndex++];
				if (progression == null)
					continue;

				// skipSave defers writing until the single SaveStatus after the loop.
				statusManager.SetActivityStars(progression.name, progression.stars, skipSave: true);
				progressionStatusManager.SetProgression(progression);
				activityProgressions.Add(progression);
				generatedActivities.Add(activityInfo);

				// A 16 ms budget keeps each frame's work near one frame at 60 fps. The progress
				// event passes the full input list, not generatedActivities, so its two lists are
				// not index-paired.
				if (watch.ElapsedMilliseconds >= 16)
				{
					onGenerationProgress?.Invoke(this, activityProgressions, activityInfos);
					yield return null;
					watch.Restart();
				}
			}

			// Saving, persisting and reloading happen in this order, so the reloaded session sees
			// the written data.
			this.statusManager.SaveStatus();
			this.progressionStatusManager.Save();

			this.dataStorageManager.PersistChanges();

			this.profileSession.Reload();

			// The progression list is the one filled during the run.
			onGenerationEnd?.Invoke(this, activityProgressions, generatedActivities);
		}
	}
}
