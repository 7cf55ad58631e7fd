/*
 * Two parts for the sushi-array quiz: a keyboard controller that sends numeric input to one
 * selected receiver at a time, and the quiz itself. The quiz turns the question value into an
 * achievement and a correct answer, sets up the scene views, and rebuilds sushis from
 * ArenaContent. In keyboard mode, a typed number becomes a single column of sushi. Division mode,
 * the achievement resource and the solved answer all read ':' as '/'.
 */
namespace TalreLin.School.Activities.SushiArray_Quiz
{
    using Cysharp.Threading.Tasks;
    using TalreLin.School.Activities.SushiArray_Sandbox.Achievements;
    using TalreLin.School.Core.Activities.Sandbox;
    using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
    using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator;
    using TalreLin.School.Core.Utilities;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using VALROVIA.Achievements;
    using TalreLin.School.Core.Activities.Quiz;
    using TalreLin.School.Core.Activities.Quiz.Views;
    using TalreLin.AccountServices.Localization;
    using TalreLin.NumericalInput;
    using global::Zenject;

    /// <summary>
    /// At most one receiver is current; selecting another one hides the input and unselects the
    /// previous receiver first.
    /// </summary>
    public class SushiArrayQuizKeyboardController : MonoBehaviour
    {
        public interface IKeyboardInputReceiver
        {
            void ValidateAnswer(bool correct);
            void Select();
            void UnSelect();
        }

        [Inject]
        private TalreLin.NumericalInput.NumericalInputMultiplexer inputMultiplexer;
        [SerializeField]
        private RectTransform keyboardTransform;

        public RectTransform KeyboardTransform
        {
            get { return keyboardTransform; }
        }

        private IKeyboardInputReceiver currentKeyboardable;

        /// <summary>
        /// Deselects the current receiver and hides the uint input, leaving no receiver selected.
        /// </summary>
        public void Reset()
        {
            SetCurrentKeyboardable(null, 0u);
        }

        /// <summary>
        /// Passing the receiver that is already current does nothing, not even firing the event.
        /// Any other change fires OnKeybordableSelected with the new receiver, which may be null.
        /// </summary>
        public void SetCurrentKeyboardable(IKeyboardInputReceiver keyboardable, uint correctValue = 0u)
        {
            if (currentKeyboardable == keyboardable)
            {
                return;
            }

            if (currentKeyboardable != null)
            {
                inputMultiplexer.Hide<uint>();
                currentKeyboardable.UnSelect();
            }

            currentKeyboardable = keyboardable;

            if (currentKeyboardable != null)
            {
                // The keyboard is moved to the world origin before the input request opens.
                keyboardTransform.position = Vector3.zero;

                currentKeyboardable.Select();
                RequestInput(correctValue);
            }

            this.OnKeybordableSelected?.Invoke(currentKeyboardable);
        }

        /// <summary>
        /// Requests a uint and repeats the request until the correct value is entered. For example,
        /// with correctValue 12, entering 11 reports false and asks again, and entering 12 reports
        /// true and resets.
        /// </summary>
        private async void RequestInput(uint correctValue)
        {
            var (wasCanceled, validValue) = await inputMultiplexer.Request<uint>(correctValue, null).SuppressCancellationThrow();
            // SuppressCancellationThrow yields true in the first element when the request was
            // cancelled.
            if (wasCanceled)
            {
                // A cancelled request deselects the receiver instead of asking again.
                Reset();
                return;
            }

            var correct = validValue == correctValue;
            currentKeyboardable.ValidateAnswer(correct);

            if (correct)
            {
                Reset();
            }
            else
            {
                // Asking again reuses the same correct value; each wrong entry starts a new await.
                RequestInput(correctValue);
            }
        }

        void OnDestroy()
        {
            // On destruction the receiver is unselected but the input is not hidden.
            currentKeyboardable?.UnSelect();
        }

        public event Action<IKeyboardInputReceiver> OnKeybordableSelected;
    }

    public class SushiArray_Quiz : AchievementQuiz<SushiArrayQuizConfig, List<SushiModel>, uint>
    {
        [Inject]
        SushiArrayQuizKeyboardController keyboardController;

        [SerializeField]
        private SushiInstantiator sushiInstantiator;

        [SerializeField]
        private SushiSceneCleaner sushiSceneCleaner;

        [SerializeField]
        private SushiDragCreatorDivisionSwitcher sushiDragCreator;

        [SerializeField]
        private GameObject expressionView;

        [SerializeField]
        private GameObject dragToolCreator;

        [SerializeField]
        private GameObject trash;

        /// <summary>
        /// Joined with the quiz value, this gives a resource such as "SUSHIARRAY_TEXT_3*4", which
        /// the loader's pattern accepts.
        /// </summary>
        private const string achievementPrefix = "SUSHIARRAY_TEXT_";

        /// <summary>
        /// The loader and the solver both get the '/' form, so "3:4" is read as "3/4".
        /// </summary>
        protected override IAchievement GetAchievement(SushiArrayQuizConfig question)
        {
            AchievementSushiArrayLoader achievementLoader = new AchievementSushiArrayLoader();
            var achievement = achievementLoader.Load(achievementPrefix + question.QuizValue.Replace(":", @"/"));
            
            string questionValueForParse = question.QuizValue.Replace(":", @"/"); // incase value is 3:4 change to 3/4
            
            // The solved value is floored before the cast: "3*4" gives 12, and "3/4" gives 0.75,
            // which becomes 0.
            this.correctValue = (uint)Mathf.FloorToInt(EquationQuizUtility.SolveEquation(questionValueForParse));
            return achievement;
        }

        protected override void SetupQuestionContextView(AnswerMode mode)
        {
            // use this method to setup any view related to the quiz itself, or other functionality outside the question achievement;
        }

        private void InstantiateSushis(SushiArrayQuizConfig question)
        {
            // Splitting on both '+' and '|' with empty entries removed means "A+B|C" gives three
            // configs, and an empty ArenaContent gives none.
            string[] sushiConfigs = question.ArenaContent.Split(new char[] { '+', '|' }, StringSplitOptions.RemoveEmptyEntries);

            if (sushiConfigs.Length < 1) // dragging
            {
                // With no preset sushis, the drag creator is forced on in manipulative answer
                // mode, overriding a false Manipulative flag set in SetupQuestion.
                if (this.questionMode == AnswerMode.Manipulative)
                {
                    dragToolCreator.SetActive(true);
                }

                return;
            }

            foreach (string sushiConfig in sushiConfigs)
            {
                sushiInstantiator.CreateSushi(sushiConfig);
            }
        }

        protected override void SetupQuestion(SushiArrayQuizConfig question)
        {
            base.SetupQuestion(question);
            expressionView.SetActive(question.Expressions);

            dragToolCreator.SetActive(question.Manipulative);
            trash.SetActive(question.Trash);
            // Division mode is chosen from '/' or ':', so a "3:4" value turns it on.
            sushiDragCreator.SetDivisionMode(question.QuizValue.Contains("/") || question.QuizValue.Contains(":"));

            // The old scene is cleared before the new sushis are created, so sushis from the
            // previous question do not stay.
            sushiSceneCleaner.ClearScene();
            InstantiateSushis(question);
        }

        /// <remarks>
        /// Since players can only make one column of Sushi that height is the given value.
        /// The width always is 1.
        /// </remarks>
        protected override List<SushiModel> GetManipulativeStateFromInput(uint value)
        {
            var manipulativeState = new List<SushiModel>();
            // The answer is one column, so an input of 7 becomes a single 1 by 7 model.
            var sushiModel = new SushiModel { dimensionX = 1, dimensionY = (int)value };

            manipulativeState.Add(sushiModel);
            return manipulativeState;
        }

        protected override void SetupKeyboardMode(SushiArrayQuizConfig question)
        {
            this.quizTextBox.ValidateIconType = ActivityQuizTextBoxView.IconType.Input;

            // In keyboard mode, this quiz becomes the achievement's source of manipulative state,
            // fed through GetManipulativeStateFromInput.
            this.questionAchievement.GetComponent<IAchievementSource<List<SushiModel>>>().Source = this;
        }

        protected override void ExtractQuestionTexts(SushiArrayQuizConfig question, AnswerMode mode, IAchievement questionAchievement, out string title, out string content)
        {
            if (mode == AnswerMode.Keyboard)
            {
                title = "";
                // Keyboard mode shows no title and asks, for example, "3*4 = ?"; other modes show
                // a localized title and the bare value.
                content = question.QuizValue + " = ?";
            }
            else
            {
                title = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.Make");
                content = question.QuizValue;
            }
        }

        protected override void OpenInputAndRequest()
        {
            // Any receiver left from the sushi scene is released before the quiz keyboard is
            // centred and the base request opens.
            keyboardController.SetCurrentKeyboardable(null);
            var keyboardTransform = this.keyboardController.KeyboardTransform;

            keyboardTransform.pivot = new Vector2(0.5f, 0.5f);
            keyboardTransform.anchoredPosition = Vector2.zero;

            base.OpenInputAndRequest();
        }

        protected override void ResetQuestion()
        {
            // Rebuilds the arena from the stored question without running the rest of the setup.
            sushiSceneCleaner.ClearScene();
            InstantiateSushis(question);
        }
    }

    public class SushiArrayQuizConfig : AchievementQuiz<SushiArrayQuizConfig, List<SushiModel>, uint>.Question
    {
        public bool Manipulative { get; set; }
        public bool Trash { get; set; }
        public bool Expressions { get; set; }
        public String QuizValue { get; set; }
        public String ArenaContent { get; set; }

        public SushiArrayQuizConfig()
        {
            // The defaults describe a 3 by 4 multiplication with the drag tools, trash and
            // expressions shown.
            Back = 1;
            QuizValue = "3*4";
            ArenaContent = "";
            Manipulative = true;
            Trash = true;
            Expressions = true;
        }
    }
}
