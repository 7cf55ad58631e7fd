/*
 * Runs a quiz whose target is the solved config QuizValue. The learner answers either by building
 * a single fence or by typing on the numerical keyboard. ComputeConfig starts a short delayed
 * coroutine that fetches the input, builds the question text, computes equationValue, lays out the
 * arena and subscribes the validation handler for the mode to the text box. Keyboard answers loop
 * through OpenInputAndRequest until they are right or cancelled. On a right answer the end
 * animation plays, and its End event calls RightAnswer. The text box reset button rebuilds the
 * arena from the current config.
 */
using System.Collections;
using System.Linq;

using UnityEngine;
using Zenject;

using TalreLin.AccountServices.Localization;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.Nums.NoomFence;
using TalreLin.School.Core.Tools.Nums.NoomFence.Scripts;
using TalreLin.School.Core.Utilities;

namespace TalreLin.School.Activities.NoomFence_Quiz
{
	public class NoomFence_Quiz : ActivityQuizController<NoomFenceQuizConfig>
	{
		#region Attributes
		[Inject] private ActivityQuizTextBoxView quizTextBox;
		[Inject] private NumericalInputMultiplexer inputMultiplexer;

		[SerializeField] private NoomFenceCreator noomFenceCreator;
		[SerializeField] private GameObject trash;
		[SerializeField] private GameObject noomFenceUI;
		[SerializeField] private ToggleSliderSnap operationSwitcher;
		[SerializeField] private FeedbackPlayer endAnim;
		[SerializeField] private NoomFenceExpressionPanel expressionPanel;
		[SerializeField] private Vector3 noomFenceCreatorPipePositionWhenKeyboard;

		private INumericalInput<uint> currentInput;
		private bool displayContentOnError;
		private int equationValue;
		private Vector3 noomFenceCreatorPipeInitialPosition;
		private GUIAnchor noomFenceCreatorGUIAnchor;
		private string questionText;
		private string questionNum;
		#endregion

		#region Class own
		protected override void StartInternal()
		{
			// GUIAnchors needed by NoomFenceCreator's pipe need to be initialized before.
			noomFenceCreatorGUIAnchor = noomFenceCreator.GetComponent<GUIAnchor>();

			// The pipe's starting viewport position is kept so Manipulative mode can restore it
			// after a Keyboard question has moved the pipe.
			noomFenceCreatorPipeInitialPosition = noomFenceCreatorGUIAnchor.m_ViewportPosition;

			base.StartInternal();

			quizTextBox.EnableResetButton(true);
			quizTextBox.onReset += ResetNoomFenceContainer;

			endAnim.End += RightAnswer;

			expressionPanel.SetVisible(false);
		}

		public override void ComputeConfig(NoomFenceQuizConfig config)
		{
			// Once progression is full, no new question is set up.
			if (progressionController.IsFull())
			{
				return;
			}

			// In Keyboard mode the content starts hidden when ManipulativeAtStart is false, and it
			// is revealed after the first wrong answer. Manipulative mode never hides it.
			displayContentOnError = !config.ManipulativeAtStart;

			base.ComputeConfig(config);

			StartCoroutine(SetupQuestionCoroutine(config));
		}

		/// <summary>
		/// Both recognised modes replace each x in QuizValue by ? for display (e.g. "3+x" becomes
		/// "3+?") and differ only in the localized prompt. An unknown mode leaves both strings
		/// empty.
		/// </summary>
		private static void ComputeQuestion(NoomFenceQuizConfig conf, out string questionText, out string questionNum)
		{
			questionText = "";
			questionNum = "";

			if (conf.AnswerMode == "Keyboard")
			{
				questionText = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Solve");
				questionNum = conf.QuizValue.Replace("x", "?");
			}
			else if (conf.AnswerMode == "Manipulative")
			{
				questionText = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make");
				questionNum = conf.QuizValue.Replace("x", "?");
			}
		}

		private IEnumerator SetupQuestionCoroutine(NoomFenceQuizConfig conf)
		{
			// Wait for some time to be sure scene is loaded correctly
			yield return new WaitForSeconds(0.05f);

			if (currentInput == null)
			{
				// The input is fetched once and then reused for later questions.
				currentInput = inputMultiplexer.GetInput<uint>(null);
			}

			ComputeQuestion(conf, out questionText, out questionNum);

			// The solver result is truncated to int, and both validation paths compare against
			// this value.
			equationValue = (int)EquationQuizUtility.SolveEquation(conf.QuizValue);

			if (conf.AnswerMode == "Keyboard")
			{
				SetupContent(conf, displayContentOnError);
				OpenInputAndRequest();
				// Validation handlers are removed only on a right answer.
				quizTextBox.onValidate += ValidateKeyboard;
			}
			else if (conf.AnswerMode == "Manipulative")
			{
				SetupContent(conf);
				quizTextBox.onValidate += ValidateMakeQuiz;
			}
			else
			{
				Debug.LogError("Answer Mode not recognized : " + conf.AnswerMode + " in " + conf.Name);
			}

			quizTextBox.DisplayQuestion(questionText, questionNum);
		}

		/// <summary>
		/// Places the pipe for the mode, removes every fence, sets visibility (forceHide hides
		/// trash, creator and fence UI), then rebuilds the arena from ArenaContent.
		/// </summary>
		private void SetupContent(NoomFenceQuizConfig conf, bool forceHide = false)
		{
			if (conf.AnswerMode == "Manipulative")
			{
				noomFenceCreatorGUIAnchor.m_ViewportPosition = noomFenceCreatorPipeInitialPosition;
			}
			else
			{
				noomFenceCreatorGUIAnchor.m_ViewportPosition = noomFenceCreatorPipePositionWhenKeyboard;
			}

			noomFenceCreator.DestroyAll();
			HideAllContent(forceHide);
			noomFenceCreator.GetNoomFromString(conf.ArenaContent);
		}

		private void ValidateMakeQuiz()
		{
			bool isGood = false;

			// The answer is right only when exactly one fence is in the scene and its value equals
			// the target. Zero fences, or several, count as wrong.
			if (noomFenceCreator.FencesInScene.Count == 1)
			{
				isGood = noomFenceCreator.FencesInScene.First().Value == equationValue;
			}

			if (isGood)
			{
				quizTextBox.GoodAnswer();
				quizTextBox.onValidate -= ValidateMakeQuiz;
				endAnim.Play();
			}
			else
			{
				WrongAnswer();
			}
		}

		protected override void WrongAnswer()
		{
			quizTextBox.WrongAnswer();
			errorNotifier.DisplayError();
			base.WrongAnswer();
		}

		private void ValidateKeyboard()
		{
			// Only a visible input is asked to validate its current value.
			if (currentInput.Visible)
			{
				(currentInput as NumericalInputBase<uint>).ValidateValue();
			}
		}

		/// <summary>
		/// Awaits one keyboard answer. A cancel ends the loop without feedback. A wrong value
		/// reports the error, reveals content hidden at start once, and requests again.
		/// </summary>
		private async void OpenInputAndRequest()
		{
			(bool hasBeenCanceled, uint value) = await inputMultiplexer.RequestInput((uint)equationValue, null);

			if (hasBeenCanceled)
			{
				return;
			}

			// The typed uint is cast to int before it is compared with the target.
			if ((int)value == equationValue)
			{
				quizTextBox.GoodAnswer();
				endAnim.Play();
				inputMultiplexer.Hide(currentInput);
				quizTextBox.onValidate -= ValidateKeyboard;
			}
			else
			{
				WrongAnswer();

				if (displayContentOnError)
				{
					displayContentOnError = false;
					HideAllContent(false);
				}

				OpenInputAndRequest();
			}
		}

		/// <summary>
		/// Passing true hides the trash, the creator and the fence UI; passing false shows them.
		/// </summary>
		private void HideAllContent(bool hide)
		{
			trash.SetActive(!hide);
			noomFenceCreator.ToggleVisible(!hide);
			noomFenceUI.SetActive(!hide);
		}

		/// <summary>
		/// Called by the text box reset. It removes every fence and rebuilds them from the current
		/// config's ArenaContent, leaving the question and its handlers as they are.
		/// </summary>
		public void ResetNoomFenceContainer()
		{
			noomFenceCreator.DestroyAll();

			var config = progressionController.CurrentConfig;
			noomFenceCreator.GetNoomFromString(config.ArenaContent);
		}
		#endregion
	}
}
