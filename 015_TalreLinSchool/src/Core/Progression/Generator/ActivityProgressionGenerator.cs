/*
 * Builds ActivityProgression records for activities from their stored configuration. The
 * non-generic ActivityProgressionGenerator picks a quiz or sandbox generator by the activity's
 * ToolType, and both of those derive from the generic base class. The base loads the activity's
 * CSV text under its fully qualified name, cleans it, converts it into typed config rows and
 * passes them to the subclass's GenerateConfig. Quiz results point at the last config row and its
 * last step, and sandbox results take a fixed star count and time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using UnityEngine;

namespace TalreLin.School.Core.Progression.Generator
{
	public class ActivityProgressionGenerator
	{
		private IActivityProgressionGenerator sandboxGenerator, quizGenerator;

		public ActivityProgressionGenerator(IActivityProgressionGenerator sandboxGenerator,
			IActivityProgressionGenerator quizGenerator)
		{
			this.sandboxGenerator = sandboxGenerator;
			this.quizGenerator = quizGenerator;
		}

		/// <summary>
		/// Returns null for any tool type other than Quiz or Sandbox, so callers must skip null
		/// results.
		/// </summary>
		private ActivityProgression Generate(IActivityInfo activityInfo)
		{
			ActivityProgression progression = null;

			switch (activityInfo.ToolType)
			{
				case ActivityToolType.Quiz:
					progression = quizGenerator.GenerateGameAppConfig(activityInfo);
					break;
				case ActivityToolType.Sandbox:
					progression = sandboxGenerator.GenerateGameAppConfig(activityInfo);
					break;
			}

			return progression;
		}

		/// <summary>
		/// A lazy iterator. Each progression is built, and its config loaded, only when the caller
		/// advances. It yields exactly one result per input, in input order, so results pair with
		/// the inputs by position.
		/// </summary>
		public IEnumerable<ActivityProgression> Generate(IEnumerable<IActivityInfo> activityInfos)
		{
			foreach (var activityInfo in activityInfos)
			{
				yield return Generate(activityInfo);
			}
		}
	}

	public class
		ActivityQuizProgressionGenerator : ActivityProgressionGenerator<ActivityQuizProgression, ActivityQuizConfig>
	{
		public ActivityQuizProgressionGenerator(ConfigManager configLoader) : base(configLoader)
		{
		}

		protected override ActivityQuizProgression GenerateConfig(IActivityInfo activityInfo,
			List<ActivityQuizConfig> configs)
		{
			// Worked example: two config rows with Step 2 and 3 give errors an empty list with
			// capacity 5, index 1 and step 2. configs.Last() throws if the CSV produced no rows.
			return new ActivityQuizProgression
			{
				name = activityInfo.FullyQualifiedName(),
				stars = 3,
				time = UnityEngine.Random.Range(10f, 200f),
				errors = new List<int>(configs.Sum(c => c.Step)),
				index = configs.Count - 1,
				step = configs.Last().Step - 1
			};
		}
	}

	public class
		ActivitySandboxProgressionGenerator : ActivityProgressionGenerator<ActivitySandboxProgression,
			ActivitySandboxConfig>
	{
		public ActivitySandboxProgressionGenerator(ConfigManager configLoader) : base(configLoader)
		{
		}

		protected override ActivitySandboxProgression GenerateConfig(IActivityInfo activityInfo,
			List<ActivitySandboxConfig> configs)
		{
			// The name joins Name and ConfigurationName with an underscore, and the config rows do
			// not affect the result.
			return new ActivitySandboxProgression
			{
				name = activityInfo.Name + "_" + activityInfo.ConfigurationName,
				stars = 3,
				time = 1,
			};
		}
	}

	public abstract class ActivityProgressionGenerator<P, C> : IActivityProgressionGenerator
		where P : ActivityProgression
		where C : ActivityConfig, new()
	{
		private readonly ConfigManager configLoader;

		protected ActivityProgressionGenerator(ConfigManager configLoader)
		{
			this.configLoader = configLoader;
		}

		public ActivityProgression GenerateGameAppConfig(IActivityInfo activityInfo)
		{
			// The config is looked up by the fully qualified name, but the config type comes from
			// the plain Name on the following lines.
			var confKey = activityInfo.FullyQualifiedName();
			var csv = configLoader.LoadConfig(confKey, false);
			csv = AppUtils.CleanCSVFile(csv);
			var confType = Activities.ActivityUtility.GetConfigType(activityInfo.Name);
			// Cast<C> throws InvalidCastException if the converted rows are not of type C.
			return GenerateConfig(activityInfo,
				Activities.ActivityUtility.CSVToConfig(confType, csv).Cast<C>().ToList());
		}

		protected abstract P GenerateConfig(IActivityInfo activityInfo, List<C> configs);
	}
}
