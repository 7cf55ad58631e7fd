/*
 * Runs the SuperPolice learning game as a quiz question. Initialize subscribes HasWon to the
 * game's completion event, and ComputeConfig starts the game with the configured table and
 * multiplier range. HasWon and HasLost map game outcomes to the quiz's right and wrong answer
 * handling.
 */
using TalreLin.AccountServices;
using TalreLin.NumericalInput;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;
using VALROVIA.MultWario.SuperPolice;

namespace TalreLin.School.Activities.SuperPolice_Quiz
{
	public class SuperPolice_Quiz : ActivityQuizController<SuperPoliceQuizConfig>
	{
		[SerializeField, Header("SuperPolice")]
		private SuperPolice_LearningMode controller;

		protected override void Initialize()
		{
			base.Initialize();
			// Each Initialize call adds one subscription, so a repeated Initialize would call
			// HasWon more than once.
			controller.onGameCompeteAction += HasWon;
		}

		public override void ComputeConfig(SuperPoliceQuizConfig config)
		{
			base.ComputeConfig(config);
			controller.StartGame(config.Table, config.StartMultiplier, config.MaxMultiplier);
		}

		public void HasWon()
		{
			RightAnswer();
		}

		public void HasLost()
		{
			WrongAnswer();
			// A loss also records a progression step with the arguments 0 and true.
			progressionController.AddStep(0, true);
		}
	}

	public class SuperPoliceQuizConfig : ActivityQuizConfig
	{
		public int Table { get; set; }
		public int StartMultiplier { get; set; }
		public int MaxMultiplier { get; set; }
	}
}
