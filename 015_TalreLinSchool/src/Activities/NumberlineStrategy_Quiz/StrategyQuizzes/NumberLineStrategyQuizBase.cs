/*
 * Base for number-line strategy quizzes. ConfigureQuiz parses the equation into target strategies
 * and the correct point, shows the question, and starts a coroutine that bounds and rebuilds the
 * line with locked default points, one per frame. It then enables validation and subscribes
 * QuizTextBoxValidate, which subclasses override to check the answer and call RightAnswer or
 * WrongAnswer. Those update the text box and raise the public callbacks. Reset runs at the start
 * of every initialization and unsubscribes the validation hook first, so configuring again does
 * not stack handlers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Localization;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Inputs;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox.Achievements.State;
using UnityEngine;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;
using Zenject;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz.StrategyQuizzes
{
    public abstract class NumberLineStrategyQuizBase : MonoBehaviour, INumberLineStrategyQuiz
    {
        [Inject] protected ErrorNotifier          errorNotifier;
        [Inject] protected ActivityQuizTextBoxView quizTextBox;
        [Inject] protected NumericalInputMultiplexer inputMultiplexer;
        [Inject] protected StrategyManager        strategyManager;
        [Inject] protected INumberLineUpdatedRequesterController numberLineUpdatedRequesterController;
        [Inject] protected INumberLineController  numberLineController;
        [Inject] private   NumberLineManager      numberLineManager;

        [SerializeField] 
        private NumberlineStrategySolveType quizType;

        public NumberlineStrategySolveType QuizType => quizType;

        [SerializeField] protected CancelController cancelController;

        /// <summary>
        /// These are exposed through properties whose setters replace every listener rather than
        /// adding one.
        /// </summary>
        protected event System.Action onWrongAnswer;
        protected event System.Action onRightAnswer;

        protected NumberlineStrategyQuizConfig    currentConfig;
        protected List<StrategyData> targetStrategies = new List<StrategyData>();
        protected NumberLinePoint                 correctAnswerPoint;
        protected string                          equationToSolveText;

        protected NumericalTextInputDecimal currentInput;

        public System.Action OnWrongAnswer
        {
            get => onWrongAnswer;
            set => onWrongAnswer = value;
        }

        public System.Action OnRightAnswer
        {
            get => onRightAnswer;
            set => onRightAnswer = value;
        }

        protected virtual void Start()
        {
            // The cast gives null if the multiplexer's decimal input is not a
            // NumericalTextInputDecimal.
            currentInput=inputMultiplexer.GetInput<decimal>() as NumericalTextInputDecimal;
        }

        public void ConfigureQuiz(NumberlineStrategyQuizConfig _parameters)
        {
            currentConfig = _parameters;

            targetStrategies = StrategyStringParser.ParseStrategyData(_parameters.EquationToSolve);
            correctAnswerPoint=StrategyStringParser.GetCurrentNumberLinePoint(_parameters.EquationToSolve);

            // For quiz types other than Solve, the question is prefixed with a localized label
            // looked up by the enum name.
            var legacyTranslationEquationToSolve = "Gym.Activity.NumberLineStrategy." + System.Enum.GetName(typeof(NumberlineStrategySolveType), quizType);
            if (quizType == NumberlineStrategySolveType.Solve)
            {
                // The "?" is swapped for the correct value in RightAnswer.
                equationToSolveText = $"{_parameters.EquationToSolve} = ?";  
            }
            else
            {
                equationToSolveText = $"{LegacyLocalizationManager.Get(legacyTranslationEquationToSolve)} {_parameters.EquationToSolve}";
            }

            quizTextBox.DisplayQuestion("",equationToSolveText);
            quizTextBox.EnableResetButton(false);
            StartCoroutine(InitializeQuizCoroutine());
        }

        protected virtual IEnumerator InitializeQuizCoroutine()
        {
            Reset();

            var allPoint = NumberLineStrategyQuizUtils.GenerateDefaultStrategy(currentConfig);
            
            // Reproduce keeps only the default points that also appear in the first target
            // strategy. Iterating over a ToList copy lets points be removed from allPoint during
            // the loop, and targetStrategies must not be empty here.
            if (quizType == NumberlineStrategySolveType.Reproduce)
            {
                foreach (var _point in allPoint.ToList())
                {
                    if (!targetStrategies[0].Points.Contains(_point))
                    {
                        allPoint.Remove(_point);
                    }
                }
            }

            NumberLineStrategyQuizUtils.BoundsNumberLine(numberLineController, currentConfig);

            var strategy = NumberLineStrategyQuizUtils.GenerateDefaultStrategy(currentConfig);
            strategyManager.CreateNewStrategy();
            numberLineManager.Reset();

            // Points are added one per frame and each is marked locked first.
            for (var index = 0; index < allPoint.Count; index++)
            {
                var currentPoint = allPoint[index];
                currentPoint.isLocked = true;
                strategyManager.AddNewStrategyPoint(currentPoint);
                yield return null;
            }

            quizTextBox.EnableValidateButton(true);
            // Validation is subscribed only after every point has been added, so it cannot fire on
            // a half-built line.
            quizTextBox.onValidate += QuizTextBoxValidate;
            
            numberLineUpdatedRequesterController.TriggerUpdate();
        }

        protected virtual void QuizTextBoxValidate()
        {
        }

        protected virtual void RightAnswer()
        {
            if (quizType == NumberlineStrategySolveType.Solve)
            {
                // Only Solve quizzes rewrite the question to show the answer.
                quizTextBox.DisplayQuestion("",equationToSolveText.Replace("?",correctAnswerPoint.FullValue.ToString()));
            }
            quizTextBox.EnableValidateButton(false);
           
            onRightAnswer?.Invoke();
        }

        protected virtual void WrongAnswer()
        {
            errorNotifier.DisplayError();
            onWrongAnswer?.Invoke();
        }

        public virtual void Reset()
        {
            strategyManager.ClearCurrentStrategy();
            // Unsubscribing when nothing is subscribed has no effect, so Reset is safe to call
            // before the first configuration.
            quizTextBox.onValidate -= QuizTextBoxValidate;
            inputMultiplexer.Hide(currentInput);
            if (cancelController != null)
            {
                cancelController.CanceLastAction();
            }
        }
    }
}
