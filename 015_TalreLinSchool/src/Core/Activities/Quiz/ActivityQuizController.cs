/*
 * Runs a quiz activity by tracking the learner's position across a list of question configs,
 * counting errors per question step, turning the error rate into 0 to 3 stars, and saving and
 * reporting that state. The controller owns a progression controller that flattens every config's
 * steps into one question index, moves forward or back across config boundaries, and raises onStep
 * after each move. The controller's step handler reacts to each onStep by logging analytics,
 * updating progression, and finishing the quiz once progression reaches 1. Errors saved from
 * earlier sessions and errors made in this session are kept apart and merged only when state is
 * built or an error is stored.
 */
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using TalreLin.School.Utilities;
using TalreLin.Zenject.SceneContextHierarchy;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.School.Core.Activities.Quiz
{
	/// <summary>
	/// Base for quiz activities; subclasses call RightAnswer, WrongAnswer or BombeTimeExplose, and
	/// all movement then flows through the progression controller and the step handler set up in
	/// Initialize.
	/// </summary>
	public abstract class ActivityQuizController<C> : ActivityController<ActivityQuizProgression, C> where C : ActivityQuizConfig, new()
	{
		/// <summary>
		/// When false, FinishQuiz still logs and raises OnQuizFinished but shows no end popup, so
		/// nothing here leaves the scene.
		/// </summary>
		[SerializeField]
		protected bool quizEndAnimationEnabled = true;

		protected ActivityQuizController()
		{
		}

		/// <summary>
		/// Remembers the last position seen by the step handler, so it can tell an onStep that
		/// moved to a new question from one that stayed put.
		/// </summary>
		private class AnalyticsPatch
		{
			public int lastIndex;

			public int lastStep;

			public bool wrongAnswerTriggered;

			public bool isUsingWrongAnswerMethod;

			public int wrongAnswerCount;
		}

		/// <summary>
		/// Error counts from earlier sessions, one entry per question step, copied from the loaded
		/// progression in Initialize.
		/// </summary>
		private List<int> originalQuizErrors = new List<int>();

		/// <summary>
		/// Error counts made in this session only, one entry per question step, reset to zeros in
		/// Initialize.
		/// </summary>
		private List<int> currentQuizErrors = new List<int>();

		public event Action OnQuizFinished;

		[Inject]
		private TalreLin.School.Core.Activities.Quiz.Views.ActivityQuizViewController view;

		[Inject]
		private TalreLin.AccountServices.TeacherAccess.TeacherMode teacherMode;

		[Inject]
		private TalreLin.School.Core.Configs.ConfigBypasser configBypasser;

		[Inject]
		private TalreLin.School.Demo.DemoManager demoManager;

		[Inject]
		private TalreLin.Zenject.SceneContextHierarchy.ISceneContextLoader sceneContextLoader;

		[Inject]
		private TalreLin.Analytics.IAnalytics analytics;

		[InjectOptional]
		[SerializeField]
		private ActivityQuizSettings m_Settings;

		[InjectOptional]
		protected TalreLin.School.Core.Menus.ErrorFeedback.ErrorNotifier errorNotifier;

		[SerializeField]
		protected TalreLin.School.Core.Activities.Quiz.Views.ActivityQuizStarBarView m_StarBar;

		[SerializeField]
		protected TalreLin.School.Activities._Quarantine.Template.AppGameBase m_AppGB;

		[SerializeField]
		protected Canvas canvasQuizPopup;

		private ActivityQuizProgressionController<C> m_progressionController;

		private float currentProgression;

		private int alreadyCompletedStars;

		private bool alreadyCompleted;

		private bool quizHasFinished;

		protected ActivityQuizProgressionController<C> progressionController
		{
			get
			{
				// Created lazily with this controller as its configurable, so each ComputeStep on
				// an unfinished quiz calls back into this controller with the current config.
				return this.m_progressionController ?? (this.m_progressionController = new ActivityQuizProgressionController<C>(this, 0));
			}
		}

		private ActivityQuizController<C>.AnalyticsPatch analyticsPatch = new ActivityQuizController<C>.AnalyticsPatch();

		/// <summary>
		/// Kept so Initialize can remove the previous handler before adding a new one when it runs
		/// again.
		/// </summary>
		private Action stepHandler;

		public bool QuizEndAnimationEnabled
		{
			get
			{
				return this.quizEndAnimationEnabled;
			}
			set
			{
				this.quizEndAnimationEnabled = value;
			}
		}

		protected virtual void OnDestroy()
		{
			this.view.Dispose();
			// Clears all step callbacks so the progression controller no longer calls into this
			// destroyed component.
			this.progressionController.onStep = null;
		}

		private void LogAnswerQuizAnalyticEvent()
		{
			// A changed index or step means the learner advanced, so it is logged as a right
			// answer; attempts come from the WrongAnswer counter once that method has been used,
			// otherwise from the error count stored for the step just left.
			if (this.analyticsPatch.lastIndex != this.progressionController.CurrentIndex || this.analyticsPatch.lastStep != this.progressionController.CurrentStep)
			{
				this.analytics.LogEvent("Answer Quiz", new Dictionary<string, object>
				{
					{
						"activity_name",
						this.activityName
					},
					{
						"full_name",
						this.GetActivityName()
					},
					{
						"right_answer",
						true
					},
					{
						"attempts_before_right",
						(!this.analyticsPatch.isUsingWrongAnswerMethod) ? this.progressionController.GetPreviousStepErrorCount() : this.analyticsPatch.wrongAnswerCount
					}
				});
				// Restarts the per-question attempt count for the next question.
				this.analyticsPatch.wrongAnswerCount = 0;
			}
			else if (!this.analyticsPatch.wrongAnswerTriggered)
			{
				this.analytics.LogEvent("Answer Quiz", new Dictionary<string, object>
				{
					{
						"activity_name",
						this.activityName
					},
					{
						"full_name",
						this.GetActivityName()
					},
					{
						"right_answer",
						false
					}
				});
			}
			// Stores the position after logging so the next onStep compares against it.
			this.analyticsPatch.lastIndex = this.progressionController.CurrentIndex;
			this.analyticsPatch.lastStep = this.progressionController.CurrentStep;
		}

		protected override void Initialize()
		{
			base.Initialize();
			// Saved progression is only loaded when no config file bypasses it; otherwise the base
			// progression is used as it is.
			if (!this.configBypasser.HasAConfigFile())
			{
				this.progression = this.LoadProgression();
				if (this.progression != null)
				{
					this.alreadyCompletedStars = this.progression.stars;
					this.alreadyCompleted = (this.progression.stars >= 1);
					// A quiz with at least one star restarts at the first question; stars and
					// saved errors are kept.
					if (this.alreadyCompleted)
					{
						this.progression.step = 0;
						this.progression.index = 0;
					}
					this.progressionController.Configure(this.progression);
				}
			}
			// A lazy sequence of zeros, one per question step; each use below enumerates it
			// afresh.
			IEnumerable<int> source = Enumerable.Repeat<int>(0, this.progressionController.GetTotalQuestionCount());
			// Empty saved errors are filled with zeros, while a size that no longer matches the
			// question count is cleared and refilled with zeros.
			if (this.progression.errors.Count == 0)
			{
				this.progression.errors.AddRange(source);
			}
			if (this.progression.errors.Count != source.Count<int>())
			{
				UnityEngine.Debug.LogWarning(base.GetActivityName() + " has been upgraded");
				this.progression.errors.Clear();
				this.progression.errors.AddRange(source);
			}
			this.currentProgression = this.progressionController.GetProgression();
			this.originalQuizErrors = new List<int>();
			this.originalQuizErrors.AddRange(this.progression.errors);
			this.currentQuizErrors.Clear();
			this.currentQuizErrors.AddRange(source);
			// ComputeStep runs before the handler is attached, so the initial configure neither
			// logs analytics nor saves progression.
			this.progressionController.ComputeStep();
			// Removing the old handler first keeps repeated Initialize calls, as from
			// ConfigFromString, from stacking handlers.
			this.progressionController.onStep -= this.stepHandler;
			this.stepHandler = delegate
			{
				this.LogAnswerQuizAnalyticEvent();
				this.SetProgression(this.progressionController.GetProgression());
				bool isFull = this.progressionController.IsFull();
				// trackInfo only ever turns off here, once the last step is reached.
				if (this.trackInfo)
				{
					this.trackInfo = !isFull;
				}
			};
			this.progressionController.onStep += this.stepHandler;
			this.m_StarBar.SetState(new TalreLin.School.Core.Activities.Quiz.Views.StarBarState
			{
				Pct = this.currentProgression,
				Max = this.currentProgression
			});
			// Tracking stays on only while the quiz has not yet been fully completed.
			this.trackInfo = (this.currentProgression < 1f);
			// Teacher mode shows the config navigation panel and points it at this progression
			// controller so steps can be skipped by hand.
			if (this.teacherMode.Active)
			{
				this.m_AppGB.m_ConfNav.gameObject.SetActive(true);
				this.m_AppGB.m_ConfNav.SetProgressionController(this.progressionController);
			}
			else
			{
				this.m_AppGB.m_ConfNav.gameObject.SetActive(false);
			}
			// Seeds the last index so the first onStep compares against the starting question.
			this.analyticsPatch.lastIndex = this.progressionController.CurrentIndex;
		}

		protected override void Load()
		{
			base.Load();
			// A default config is named after the activity with "_Default" appended; any other
			// config uses the full activity name.
			string configName = (!this.isDefaultConfig) ? base.GetActivityName() : (this.activityName + "_Default");
			this.progressionController.configName = configName;
		}

		protected virtual void WrongAnswer()
		{
			this.analyticsPatch.isUsingWrongAnswerMethod = true;
			// The counter grows with each wrong answer on the current question and is cleared once
			// the learner moves on.
			this.analyticsPatch.wrongAnswerCount++;
			this.analyticsPatch.wrongAnswerTriggered = false;
			this.analytics.LogEvent("Answer Quiz", new Dictionary<string, object>
			{
				{
					"activity_name",
					this.activityName
				},
				{
					"full_name",
					this.GetActivityName()
				},
				{
					"right_answer",
					false
				}
			});
			// TrackError must run before the move so the error is stored against the question that
			// was answered wrongly.
			this.TrackError();
			// The next RightAnswer moves by the config's Back value rather than 1; a negative Back
			// moves the learner backwards.
			this.m_NextStep = this.progressionController.CurrentConfig.Back;
			this.analyticsPatch.wrongAnswerTriggered = true;
		}

		protected void BombeTimeExplose()
		{
			// Applies the config's Back move at once, without logging an error.
			int step = this.progressionController.CurrentConfig.Back;
			this.progressionController.AddStep(step, true);
		}

		protected virtual void RightAnswer()
		{
			// Moves by m_NextStep, which is 1 after ComputeConfig and Back after a wrong answer,
			// then fires onStep.
			this.progressionController.AddStep(this.m_NextStep, true);
		}

		protected virtual void FinishQuiz()
		{
			int totalQuestionCount = this.m_progressionController.GetTotalQuestionCount();
			int amountOfStepsWithError = this.progression.GetAmountOfStepsWithError();
			// Share of question steps with no error; for example 10 steps with 3 erroneous gives
			// 0.7.
			float resultRate = (float)(totalQuestionCount - amountOfStepsWithError) / (float)totalQuestionCount;
			this.analytics.LogEvent("Finish Quiz", new Dictionary<string, object>
			{
				{
					"activity_name",
					this.activityName
				},
				{
					"full_name",
					this.GetActivityName()
				},
				{
					"questions_count",
					totalQuestionCount
				},
				{
					"errors_count",
					amountOfStepsWithError
				},
				{
					"stars_count",
					this.GetStarsFromErrors(this.GetState())
				},
				{
					"result",
					resultRate
				}
			});
			// Set before the event and popup so GetStarsFromErrors yields a real rating from here
			// on.
			this.quizHasFinished = true;
			if (this.OnQuizFinished != null)
			{
				this.OnQuizFinished();
			}
			if (this.quizEndAnimationEnabled)
			{
				// The popup gets the star count plus continue and replay callbacks that load
				// scenes.
				base.StartCoroutine(this.view.DisplayEndAnimation(this.GetStarsFromErrors(this.GetState()), new Action(this.OnContinueHandler), new Action(this.OnReplayHandler), this.canvasQuizPopup));
			}
		}

		private void OnReplayHandler()
		{
			// Replay reloads this activity's own scene, replacing the current one.
			this.sceneContextLoader.LoadSceneAsync(base.gameObject.scene.name, LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
		}

		private void OnContinueHandler()
		{
			// Continue goes to the hub scene, except in demo mode, where it does nothing.
			if (!this.demoManager.IsDemoMode)
			{
				this.sceneContextLoader.LoadSceneAsync("ScHubProgression", LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
			}
		}

		protected void SetProgression(float progression)
		{
			// Stars are worked out before FinishQuiz runs; on the final step IsFull already holds,
			// so they are not zero.
			int starsFromErrors = this.GetStarsFromErrors(this.GetState());
			this.currentProgression = progression;
			if (progression >= 1f)
			{
				this.FinishQuiz();
				// Stars are written only when they are not lower than the best earlier result.
				if (this.statusManager.Status.InActivity && starsFromErrors >= this.alreadyCompletedStars)
				{
					this.statusManager.SetActivityStars(this.GetActivityName(), starsFromErrors, false);
				}
			}
			this.view.SetProgression(progression);
			// Progress is saved only while the running rating is not below the stars already
			// earned, so a worse replay does not overwrite a better save.
			if (starsFromErrors >= this.alreadyCompletedStars)
			{
				this.SaveProgression();
			}
		}

		private int GetStarsFromErrors(ActivityQuizProgression progression)
		{
			int stars = 0;
			// Returns 0 until the quiz is finished, already completed, or at its last step.
			if (this.quizHasFinished || this.alreadyCompleted || this.progressionController.IsFull())
			{
				int totalQuestionCount = this.m_progressionController.GetTotalQuestionCount();
				int amountOfStepsWithError = progression.GetAmountOfStepsWithError();
				float resultRate = (float)(totalQuestionCount - amountOfStepsWithError) / (float)totalQuestionCount;
				// With the default thresholds, 10 steps and 2 with errors gives 0.8 for 3 stars, 5
				// gives 0.5 for 2 stars, and 7 gives 0.3 for 1 star.
				if (resultRate >= this.m_Settings.threeStarsErrorThreshold)
				{
					stars = 3;
				}
				else if (resultRate >= this.m_Settings.twoStarsErrorThreshold)
				{
					stars = 2;
				}
				else
				{
					stars = 1;
				}
			}
			return stars;
		}

		[Obsolete("Use Coroutines or DOTween Sequences instead of Actions", false)]
		protected ActionBase ActionStarBarSetVisible(bool show)
		{
			ActionDelegate actionDelegate = new ActionDelegate();
			// The returned action toggles the star bar only when its start event fires.
			actionDelegate.StartActionEvent = (Action)Delegate.Combine(actionDelegate.StartActionEvent, new Action(delegate()
			{
				this.view.SetStarbarActive(show);
			}));
			return actionDelegate;
		}

		public override void ComputeConfig(C config)
		{
			// Resets the move size so a right answer advances one step.
			this.m_NextStep = 1;
		}

		protected override void UpdateInternal()
		{
			base.UpdateInternal();
			// Runs each frame, so a finished quiz is immediately put back to its first position;
			// Reset fires no onStep.
			if (this.progressionController != null && this.progressionController.IsFull())
			{
				this.progressionController.Reset();
			}
		}

		public override void NextConf()
		{
			this.progressionController.NextConfig();
		}

		public override void PrecConf()
		{
			this.progressionController.PreviousConfig();
		}

		protected override void ConfigFromString(string configString)
		{
			string csvFile = AppUtils.CleanCSVFile(configString);
			this.configs = AppUtils.CSVToConfig<C>(csvFile);
			this.progressionController.SetConfigs(this.configs);
			// Initialize runs again so errors, star bar and handler match the newly parsed
			// configs.
			this.Initialize();
		}

		protected override void TrackError()
		{
			int currentQuestionStepIndex = this.progressionController.GetCurrentQuestionStepIndex();
			this.currentQuizErrors[currentQuestionStepIndex]++;
			// Stores saved plus session errors for this question; for example a saved 2 and a
			// second error this session store 4.
			this.progressionController.SetCurrentStepErrorCount(this.originalQuizErrors[currentQuestionStepIndex] + this.currentQuizErrors[currentQuestionStepIndex]);
		}

		public override ActivityQuizProgression GetState()
		{
			ActivityQuizProgression state = base.GetState();
			state.name = this.GetActivityName();
			// Progression, stars and index never drop below values already in the base state.
			state.progression = Mathf.Max(this.currentProgression, state.progression);
			state.stars = Mathf.Max(this.GetStarsFromErrors(state), this.alreadyCompletedStars);
			state.index = Mathf.Max(state.index, this.progressionController.CurrentIndex);
			state.step = this.progressionController.CurrentStep;
			for (int i = 0; i < this.originalQuizErrors.Count; i++)
			{
				// Questions already passed, or all questions once finished, keep stored errors
				// unless this session added some; on a replay of a completed quiz, passed
				// questions with no new errors are set to 0.
				if (i < this.progressionController.GetCurrentQuestionStepIndex() || this.quizHasFinished)
				{
					if (this.currentQuizErrors[i] > 0)
					{
						state.errors[i] = this.originalQuizErrors[i] + this.currentQuizErrors[i];
					}
					else if (this.alreadyCompleted)
					{
						state.errors[i] = 0;
					}
				}
				else
				{
					// The current and later questions always show saved plus session errors.
					state.errors[i] = this.originalQuizErrors[i] + this.currentQuizErrors[i];
				}
			}
			return state;
		}

		protected override void InformReport(ref VALROVIA.Backend.UserBackend.ActivityReport activityReport, ActivityQuizProgression state)
		{
			// Hands the per-step error counts to the backend report.
			activityReport.errorsPerStep = state.errors.ToArray();
		}
	}
	/// <summary>
	/// Saved quiz state: per-question-step error counts, progression from 0 to 1, and the config
	/// index and step within it.
	/// </summary>
	[Serializable]
	public class ActivityQuizProgression : ActivityProgression, IEquatable<ActivityQuizProgression>
	{
		public List<int> errors = new List<int>();

		[Range(0f, 1f)]
		public float progression;

		public int step;

		public int index;

		public int GetAmountOfStepsWithError()
		{
			// Counts steps with at least one error, not the total number of errors.
			return this.errors.Count((int errorsPerStep) => errorsPerStep > 0);
		}

		public int GetSizeOfErrorAtStep()
		{
			// Number of error entries covered by the progress percent; 10 entries at 37 percent
			// gives 3.7, rounded to 4.
			return Mathf.RoundToInt((float)this.errors.Count * (float)this.ProgressionPercent / 100f);
		}

		public int ErrorAtStep(int index)
		{
			// An index outside the list is reported and treated as 0 errors.
			if (index < 0 || index >= this.errors.Count)
			{
				BugFix.Report(string.Format("ReportModel.ErrorAtStep, index out of range. Indeex: {0} Count: {1}", index, this.errors.Count));
				return 0;
			}
			return this.errors[index];
		}

		public int ProgressionPercent
		{
			get
			{
				int result;
				// Any earned star counts as 100 percent, whatever the stored progression.
				if (this.stars < 1)
				{
					result = Mathf.RoundToInt(this.progression * 100f);
				}
				else
				{
					result = 100;
				}
				return result;
			}
		}

		public int GetErrorSum()
		{
			return this.errors.Sum();
		}

		public bool Equals(ActivityQuizProgression other)
		{
			bool result;
			if (other == null)
			{
				result = false;
			}
			else
			{
				if (this == other)
				{
					result = true;
				}
				else
				{
					// Progression is compared with a tolerance and errors element by element,
					// after the base fields match.
					result = (base.Equals(other) && Mathf.Approximately(this.progression, other.progression) && this.step == other.step && this.index == other.index && this.errors.SequenceEqual(other.errors));
				}
			}
			return result;
		}

		public override bool Equals(object obj)
		{
			bool result;
			if (obj == null)
			{
				result = false;
			}
			else
			{
				if (this == obj)
				{
					result = true;
				}
				else
				{
					// Requires the exact same runtime type, so a subclass instance never equals a
					// base instance.
					result = (obj.GetType() == base.GetType() && this.Equals((ActivityQuizProgression)obj));
				}
			}
			return result;
		}

		public override int GetHashCode()
		{
			// Combines the base hash and the fields with the common multiply-by-397 and xor
			// pattern.
			return ((((base.GetHashCode() * 397 ^ this.progression.GetHashCode()) * 397 ^ this.step) * 397 ^ this.index) * 397 ^ ((this.errors == null) ? 0 : this.errors.GetHashCode()));
		}
	}
	/// <summary>
	/// Type-independent view of a quiz progression, so UI such as the navigation panel can move and
	/// read it without knowing the config type.
	/// </summary>
	public abstract class ActivityQuizProgressionController
	{
		protected int currentIndex;

		protected int currentStep;

		protected int configCount;

		protected int stepCount;

		public string configName = "Conf X";

		public int CurrentIndex
		{
			get
			{
				return this.currentIndex;
			}
		}

		public int CurrentStep
		{
			get
			{
				return this.currentStep;
			}
		}

		public int ConfigCount
		{
			get
			{
				return this.configCount;
			}
		}

		public int StepCount
		{
			get
			{
				return this.stepCount;
			}
		}

		public abstract void NextStep();

		public abstract void PreviousStep();

		public abstract void NextConfig();

		public abstract void PreviousConfig();

		public abstract void AddStep(int _stp, bool _immediate = true);

		public abstract int GetCurrentQuestionStepIndex();

		public abstract int GetTotalQuestionCount();

		public abstract float GetProgression();
	}
	/// <summary>
	/// Tracks position as a config index plus a step within that config; each config's Step gives
	/// how many question steps it holds, and configs must not be empty.
	/// </summary>
	public sealed class ActivityQuizProgressionController<T> : ActivityQuizProgressionController, IConfigurable<ActivityQuizProgression> where T : ActivityQuizConfig
	{
		/// <summary>
		/// Receives the current config whenever a step is computed on an unfinished quiz.
		/// </summary>
		private readonly IConfigurable<T> configurable;

		private readonly List<T> configs = new List<T>();

		/// <summary>
		/// Error counts keyed by flat question step index across all configs.
		/// </summary>
		private Dictionary<int, int> ErrorPerStepMap { get; } = new Dictionary<int, int>();

		public Action onNext;

		public Action onPrevious;

		/// <summary>
		/// Raised by ComputeStep after every move, including moves made through AddStep, NextStep
		/// and config changes.
		/// </summary>
		public Action onStep;

		public List<T> Configs
		{
			get
			{
				return this.configs;
			}
		}

		public ActivityQuizProgressionController(IConfigurable<T> _configurable, int _index = 0)
		{
			this.configurable = _configurable;
			this.currentIndex = _index;
		}

		public void ComputeStep()
		{
			// Once the last config is finished nothing is configured, but onStep still fires.
			this.stepCount = this.configs[this.currentIndex].Step;
			if (!this.IsFull())
			{
				this.configurable.Configure(this.CurrentConfig);
			}
			if (this.onStep != null)
			{
				this.onStep();
			}
		}

		public void AddConfig(T _conf)
		{
			// Skips a config already in the list; AddConfigs below does not.
			if (!this.configs.Contains(_conf))
			{
				this.configs.Add(_conf);
			}
			this.configCount = this.configs.Count;
		}

		public void AddConfigs(List<T> _configs)
		{
			this.configs.AddRange(_configs);
			this.configCount = this.configs.Count;
		}

		public void SetConfigs(List<T> _configs)
		{
			this.configs.Clear();
			this.configs.AddRange(_configs);
			this.configCount = this.configs.Count;
		}

		public T CurrentConfig
		{
			get
			{
				return this.configs[this.currentIndex];
			}
		}

		public override void NextStep()
		{
			this.currentStep++;
			// Going past the current config's last step moves to the start of the next config,
			// which computes the step itself.
			if (this.currentStep >= this.configs[this.currentIndex].Step)
			{
				this.NextConfig();
			}
			else
			{
				this.ComputeStep();
			}
			if (this.onNext != null)
			{
				this.onNext();
			}
		}

		public override void PreviousStep()
		{
			this.currentStep--;
			// Going below zero moves to the start of the previous config, not to its last step.
			if (this.currentStep < 0)
			{
				this.PreviousConfig();
			}
			else
			{
				this.ComputeStep();
			}
			if (this.onPrevious != null)
			{
				this.onPrevious();
			}
		}

		public override void NextConfig()
		{
			this.MoveIdx_LL(1);
		}

		public override void PreviousConfig()
		{
			this.MoveIdx_LL(-1);
		}

		private void MoveIdx_LL(int _step)
		{
			this.SetIdx(this.currentIndex + _step);
		}

		private void SetIdx(int _idx)
		{
			this.currentStep = 0;
			// The index is clamped, so moving past either end stays on the first or last config,
			// at step 0.
			this.currentIndex = Mathf.Clamp(_idx, 0, this.configs.Count - 1);
			this.ComputeStep();
		}

		/// <summary>
		/// Only sets position and error map; callers must call ComputeStep to apply it.
		/// </summary>
		public void Configure(ActivityQuizProgression Conf)
		{
			this.currentIndex = Conf.index;
			this.currentStep = Conf.step;
			if (Conf.errors != null)
			{
				this.ErrorPerStepMap.Clear();
				for (int i = 0; i < Conf.errors.Count; i++)
				{
					this.ErrorPerStepMap.Add(i, Conf.errors[i]);
				}
			}
		}

		/// <summary>
		/// Flattens the error map over every config's steps, filling steps with no entry with 0.
		/// </summary>
		public ActivityQuizProgression GetConfig()
		{
			ActivityQuizProgression result = new ActivityQuizProgression
			{
				index = this.currentIndex,
				step = this.currentStep
			};
			List<int> errors = new List<int>();
			int stepIndex = 0;
			foreach (T config in this.configs)
			{
				for (int i = 0; i < config.Step; i++)
				{
					errors.Add((!this.ErrorPerStepMap.ContainsKey(stepIndex)) ? 0 : this.ErrorPerStepMap[stepIndex]);
					stepIndex++;
				}
			}
			result.errors = errors;
			return result;
		}

		public override void AddStep(int _stp, bool _immediate = true)
		{
			// Negative counts move backwards and positive counts forward; ComputeStep then fires
			// onStep when immediate.
			if (_stp < 0)
			{
				this.RemoveSteps(Mathf.Abs(_stp));
			}
			else
			{
				this.AddSteps(_stp);
			}
			if (_immediate)
			{
				this.ComputeStep();
			}
		}

		private void AddSteps(int _steps)
		{
			// Overflow carries into later configs; with Steps 3 and 2, adding 2 from step 2 of the
			// first config lands on step 1 of the second, and adding 5 from the start stops at
			// step 2 of the last config, which is full.
			this.currentStep += _steps;
			if (this.currentStep >= this.configs[this.currentIndex].Step)
			{
				if (this.currentIndex == this.configs.Count - 1)
				{
					this.currentStep = this.configs[this.currentIndex].Step;
				}
				else
				{
					int remainingSteps = this.currentStep - this.configs[this.currentIndex].Step;
					this.currentIndex = Mathf.Min(this.configs.Count - 1, this.currentIndex + 1);
					this.currentStep = 0;
					this.AddSteps(remainingSteps);
				}
			}
		}

		private void RemoveSteps(int _steps)
		{
			// Underflow borrows from earlier configs; with Steps 3 and 2, removing 1 from step 0
			// of the second config lands on step 2 of the first, and the first config stops at
			// step 0.
			this.currentStep -= _steps;
			if (this.currentStep < 0)
			{
				if (this.currentIndex == 0)
				{
					this.currentStep = 0;
				}
				else
				{
					this.currentIndex = Mathf.Max(0, this.currentIndex - 1);
					int remainingSteps = this.currentStep;
					this.currentStep = this.configs[this.currentIndex].Step;
					this.RemoveSteps(Mathf.Abs(remainingSteps));
				}
			}
		}

		public override int GetCurrentQuestionStepIndex()
		{
			// With Steps 3 and 2, step 1 of the second config is flat index 4.
			int stepsBefore = 0;
			for (int i = 0; i < this.currentIndex; i++)
			{
				stepsBefore += this.configs[i].Step;
			}
			return stepsBefore + this.currentStep;
		}

		private int GetPreviousQuestionStepIndex()
		{
			int stepsBefore = 0;
			for (int i = 0; i < this.currentIndex; i++)
			{
				stepsBefore += this.configs[i].Step;
			}
			// One less than the current flat index; at the very start this is -1, which has no
			// entry and reads as 0 errors.
			return stepsBefore + this.currentStep - 1;
		}

		public override int GetTotalQuestionCount()
		{
			return this.configs.Sum((T c) => c.Step);
		}

		public override float GetProgression()
		{
			// With 5 steps in all and flat index 4 this gives 0.8; the Max keeps an empty total
			// from dividing by zero.
			return (float)this.GetCurrentQuestionStepIndex() * 1f / (float)Mathf.Max(1, this.GetTotalQuestionCount());
		}

		public bool IsFull()
		{
			// Full means the last config with its step at or past that config's step count, the
			// position AddSteps clamps to.
			return this.currentIndex == this.configs.Count - 1 && this.currentStep >= this.configs[this.currentIndex].Step;
		}

		public void Reset()
		{
			// Only moves back to the start; the error map stays and no callback fires.
			this.currentIndex = 0;
			this.currentStep = 0;
		}

		public void SetCurrentStepErrorCount(int _errorCount)
		{
			// Overwrites the count for the current flat step; IncreaseCurrentStepErrorCount adds
			// to it instead.
			this.ErrorPerStepMap[this.GetCurrentQuestionStepIndex()] = _errorCount;
		}

		public int GetCurrentStepErrorCount()
		{
			int result = 0;
			if (this.ErrorPerStepMap.ContainsKey(this.GetCurrentQuestionStepIndex()))
			{
				result = this.ErrorPerStepMap[this.GetCurrentQuestionStepIndex()];
			}
			return result;
		}

		public int GetPreviousStepErrorCount()
		{
			int result = 0;
			if (this.ErrorPerStepMap.ContainsKey(this.GetPreviousQuestionStepIndex()))
			{
				result = this.ErrorPerStepMap[this.GetPreviousQuestionStepIndex()];
			}
			return result;
		}

		public void IncreaseCurrentStepErrorCount(int _count)
		{
			int currentStepErrorCount = this.GetCurrentStepErrorCount();
			this.ErrorPerStepMap[this.GetCurrentQuestionStepIndex()] = currentStepErrorCount + _count;
		}
	}
	/// <summary>
	/// Thresholds compared with the share of question steps answered with no error, from 0 to 1.
	/// </summary>
	[Serializable]
	public class ActivityQuizSettings
	{
		public float threeStarsErrorThreshold = 0.8f;

		public float twoStarsErrorThreshold = 0.4f;
	}
}
