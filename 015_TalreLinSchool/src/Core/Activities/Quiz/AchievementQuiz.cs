/*
 * Runs a quiz one question at a time, and each question is judged by an achievement that the quiz
 * builds and registers with the achievement manager for as long as that question lasts.
 * ComputeConfig passes each config to SetupQuestion. SetupQuestion parses the answer mode, creates
 * the achievement, fills the text box and wires its reset and validate buttons, then prepares
 * either the manipulative or the numeric input. Validation goes through CheckAnswer, which
 * evaluates the achievement; a right answer unregisters it, unwires the buttons and plays end
 * feedback, and that feedback's End event finishes the question. In keyboard mode the quiz itself
 * is the achievement's state source, and GetState converts the typed TValue into S.
 */
using System;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Localization;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using VALROVIA.Achievements;
using VALROVIA.Core;
using Zenject;

namespace TalreLin.School.Core.Activities.Quiz
{
    /// <summary>
    /// C is the per-question config, S is the state type read and set on the manipulative, and
    /// TValue is the numeric input's value type, which must be comparable.
    /// </summary>
    public abstract class AchievementQuiz<C, S, TValue> :
        ActivityQuizController< C>,
        IStateable<S>
        where C : AchievementQuiz<C,S, TValue>.Question, new()
        where TValue : IComparable<TValue>
    {
        public class Question : ActivityQuizConfig
        {
            /// <summary>
            /// SetupQuestion parses this with case-sensitive Enum.Parse, so it must name an
            /// AnswerMode member such as "Keyboard"; an unknown name or null throws.
            /// </summary>
            public string AnswerMode { get; set; }
        }

        #region Injected Components
        [Inject]
        protected IStateable<S> manipulative;
        [Inject]
        protected IAchievementManager achievements;
        [Inject]
        protected ActivityQuizTextBoxView quizTextBox;
        [Inject]
        protected FeedbackPlayer EndFeedback;
        [Inject] NumericalInputMultiplexer inputMultiplexer;

        protected ActivityQuizTextBoxView QuizTextBox => this.quizTextBox;
        #endregion
        
        
        
        
        #region Enums

        public enum AnswerMode
        {
            Manipulative,
            Keyboard
        }
        #endregion
        #region Members

        /// <summary>
        /// Captured once in StartInternal and returned by the default GetQuestionInitialState.
        /// </summary>
        protected S manipulativeEmptyState;
        /// <summary>
        /// Snapshot taken as the last step of each SetupQuestion; ResetQuestion restores it in
        /// manipulative mode.
        /// </summary>
        protected S manipulativeInitialState;
        protected C question;
        protected IAchievement questionAchievement;
        protected AnswerMode questionMode;

        protected int QuestionIndex => this.progressionController.CurrentIndex;

        protected TValue correctValue;
        #endregion

        protected abstract IAchievement GetAchievement(C question);
        protected abstract void SetupQuestionContextView(AchievementQuiz<C, S, TValue>.AnswerMode mode);
        protected abstract S GetManipulativeStateFromInput(TValue value);

        protected override void StartInternal()
        {
            this.manipulativeEmptyState = manipulative.GetState();
            base.StartInternal();
        }

        protected override void OnDestroy()
        {
            this.CleanListeners();
            this.CleanQuestionAchievement();
        }

        #region Clean
        void CleanListeners()
        {
            this.EndFeedback.End -= this.RightAnswer;
            this.CleanButtonListeners();
        }

        protected virtual void CleanButtonListeners()
        {
            quizTextBox.onReset -= this.ResetQuestion;
            quizTextBox.onValidate -= this.QuizTextBoxValidate;
            quizTextBox.onValidate -= this.OpenKeyboard;
        }

        #endregion
        
        #region Question
        void CleanQuestionAchievement()
        {
            // After a right answer the achievement is already out of the manager while this field
            // still points to it, so removal only happens if it is still registered.
            if (questionAchievement != null && achievements.Contains(questionAchievement))
            {
                achievements.Remove(questionAchievement);
            }
        }
        
        public sealed override void ComputeConfig(C config)
        {
            // Once the progression controller reports full, further configs are ignored and no
            // question is built.
            if (this.progressionController.IsFull())
            {
                return;
            }
            
            base.ComputeConfig(config);

            this.question = config;
            this.SetupQuestion(config);
        }

        protected virtual void SetupQuestion(C question)
        {
            // The mode is parsed first because SetupQuizTextBox and the switch below both read
            // questionMode.
            questionMode = (AnswerMode) Enum.Parse(typeof(AnswerMode), question.AnswerMode);

            // The achievement must exist before SetupQuizTextBox, since manipulative-mode texts
            // come from its Description.
            SetupAchievement(question);
            SetupQuizTextBox(question);

            switch (questionMode)
            {
                case AnswerMode.Manipulative:
                    SetupManipulativeMode(question);
                    break;
                case AnswerMode.Keyboard:
                    SetupKeyboardMode(question);
                    break;
            }

            SetupQuestionContextView(questionMode);

            // Taken after every setup step, so in keyboard mode it holds the achievement's target
            // state and in manipulative mode the question's initial state.
            manipulativeInitialState = manipulative.GetState();
        }

        protected virtual void SetupAchievement(C question)
        {
            // A previous question's achievement is unregistered and its handlers removed here, so
            // SetupQuizTextBox does not subscribe them a second time.
            if (this.questionAchievement != null)
            {
                this.CleanQuestionAchievement();
                this.CleanListeners();
            }
            
            this.questionAchievement = GetAchievement(question);
            if (this.questionAchievement == null)
            {
                // A null achievement aborts setup; the message carries the concrete quiz type, the
                // question name and the current index.
                throw new InvalidOperationException(
                    $"{GetType().Name}[{question.Name}] Question {this.progressionController.CurrentIndex} could not generate achievement");
            }
            this.questionAchievement.DontUnload = true;

                achievements.Add(this.questionAchievement);
        }

        protected virtual void SetupKeyboardMode(C question)
        {
            // The achievement's source becomes this quiz, so it is evaluated against the typed
            // value through GetState, while the manipulative is set to the achievement's target
            // state.
            this.questionAchievement.GetComponent<IAchievementSource<S>>().Source = this;
            this.manipulative.SetState(this.questionAchievement.GetComponent<IAchievementTarget<S>>().Target);
            this.quizTextBox.ValidateIconType = ActivityQuizTextBoxView.IconType.Input;
        }

        protected virtual void SetupManipulativeMode(C question)
        {
            manipulative.SetState(GetQuestionInitialState(question));
            // Hides any numeric input still open from an earlier keyboard-mode question.
            inputMultiplexer.Hide<TValue>();
            quizTextBox.ValidateIconType = ActivityQuizTextBoxView.IconType.Check;
        }

        protected virtual void SetupQuizTextBox(C question)
        {
            var title = string.Empty;
            var content = string.Empty;

            ExtractQuestionTexts(question, questionMode, questionAchievement, out title, out content);
            quizTextBox.DisplayQuestion(title, content);


            // Reset is wired for both modes; validate checks the answer at once in manipulative
            // mode but toggles the numeric input in keyboard mode.
            this.quizTextBox.onReset += this.ResetQuestion;
            switch (this.questionMode)
            {
                case AnswerMode.Manipulative:
                    this.quizTextBox.onValidate += this.QuizTextBoxValidate;
                    break;
                case AnswerMode.Keyboard:
                    this.quizTextBox.onValidate += this.OpenKeyboard;
                    break;
            }
        }

        #endregion
        
        #region Answer
        void OpenKeyboard()
        {
            // Validate acts as a toggle: a visible input is hidden, otherwise a new request is
            // opened.
            if (inputMultiplexer.GetInput<TValue>().Visible)
            {
                inputMultiplexer.Hide<TValue>();
                return;
            }
            OpenInputAndRequest();
        }

        /// <summary>
        /// Each wrong answer starts a fresh awaited request by calling itself again, until an
        /// answer is right or quitResult is true. The returned value is not read here; CheckAnswer
        /// evaluates the achievement, which reads the input through GetState.
        /// </summary>
        protected virtual async void OpenInputAndRequest()
        {
            var (quitResult, value) =
                await  inputMultiplexer.RequestInput(correctValue);
            if (quitResult)
            {
                return;
            }

            var correct = this.CheckAnswer();
            if (!correct)
            {
                OpenInputAndRequest();
            }
        }

        void QuizTextBoxValidate()
        {
            this.CheckAnswer();
        }

        protected bool CheckAnswer()
        {
            var correct = this.HasRightAnswer(questionAchievement);

            if (correct)
            {
                RightAnswer(questionAchievement);
            }
            else
            {
                WrongAnswer();
            }

            return correct;
        }

        bool HasRightAnswer(IAchievement questionAchievement)
        {
            return questionAchievement.Evaluate();
        }

        void RightAnswer(IAchievement questionAchievement)
        {
            if (questionMode == AnswerMode.Keyboard)
            {
                inputMultiplexer.Hide<TValue>();
            }
            // Only the parameter is nulled below, so the field keeps the removed achievement,
            // which CleanQuestionAchievement tolerates through its Contains check.
            achievements.Remove(questionAchievement);
            questionAchievement = null;
            // The buttons are unwired so validate and reset do nothing while the feedback plays.
            this.CleanButtonListeners();
            this.EndFeedback.Play();
            // When the feedback ends, the parameterless overload runs base.RightAnswer and
            // unsubscribes itself, so it fires once per question.
            this.EndFeedback.End += this.RightAnswer;
          
        }

        protected override void RightAnswer()
        {
            base.RightAnswer();
            this.EndFeedback.End -= this.RightAnswer;
        }

        protected override void WrongAnswer()
        {
            base.WrongAnswer();
            // Plays the text box's wrong-answer response and shows the error notifier after the
            // base handling.
            this.quizTextBox.WrongAnswer();
            this.errorNotifier.DisplayError();
        }
        #endregion
        
        #region Methods
        #region Reset

        protected virtual void ResetQuestion()
        {
            switch (this.questionMode)
            {
                case AnswerMode.Manipulative:
                    manipulative.SetState(manipulativeInitialState);
                    break;
                case AnswerMode.Keyboard:
                    (inputMultiplexer.GetInput<TValue>() as NumericalInputBase<TValue>).ResetValue();
                    break;
            }
        }

        #endregion

        protected virtual void ExtractQuestionTexts(C question, AnswerMode mode,
            IAchievement questionAchievement, out string title, out string content)
        {
            // Both outputs are assigned up front because the switch has no default branch.
            title = string.Empty;
            content = string.Empty;

            switch (mode)
            {
                case AnswerMode.Manipulative:
                    ExtractQuestionTextsFromAchievement(question, questionAchievement, out title, out content);
                    break;
                case AnswerMode.Keyboard:
                    // Keyboard questions use one fixed localized title and no content, ignoring
                    // the achievement description.
                    title = LegacyLocalizationManager.Get("Gym.Activity.PlaceValue.HowMuch");
                    content = string.Empty;
                    break;
            }
        }

        protected virtual void ExtractQuestionTextsFromAchievement(C question,
            IAchievement questionAchievement, out string title, out string content)
        {
            //If the description has less than two texts, use the whole description as title and no second text
            var texts = questionAchievement.Description.Split('\n');
            // Example: "Build 42\nUse tens" gives title "Build 42" and content "Use tens"; any
            // third line is dropped.
            if (texts.Length < 2)
            {
                title = questionAchievement.Description;
                content = string.Empty;
                return;
            }

            title = texts[0];
            content = texts[1];
        }

        #endregion

        #region IStateable
        /// <summary>
        /// The quiz only serves as a read-only state source, so setting state throws
        /// NotSupportedException.
        /// </summary>
        public void SetState(S activityProgression) => throw new NotSupportedException();

        /// <summary>
        /// Reads the current numeric input value and converts it to S through the subclass's
        /// GetManipulativeStateFromInput.
        /// </summary>
        public virtual S GetState() =>
            GetManipulativeStateFromInput(inputMultiplexer.GetInput<TValue>().Value);

        /// <summary>
        /// By default every manipulative-mode question starts from the empty state captured at
        /// start; override this for per-question starting states.
        /// </summary>
        protected virtual S GetQuestionInitialState(C question) => manipulativeEmptyState;
        #endregion
    }
}
