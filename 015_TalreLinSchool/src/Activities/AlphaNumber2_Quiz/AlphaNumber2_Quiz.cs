/*
 * Runs a quiz round where a number is shown as text and the learner types its value. ComputeConfig
 * picks the value and its text from a named fraction, from an equation in the config, or at
 * random, then starts AnimateNewText. That coroutine waits, bumps the display to the new text,
 * waits again and requests input. A matching answer hides the input, plays feedback and reports a
 * right answer after a delay; a wrong one reports an error and asks again.
 */
using System.Collections;
using TalreLin.NumericalInput;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Tools.Fraction;
using TalreLin.School.Core.Utilities;
using TalreLin.School.Utilities;
using Humanizer;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.AlphaNumber2_Quiz {
    public class AlphaNumber2_Quiz : ActivityQuizController<AlphaNumber2QuizConfig> {
        #region Dependencies

        [Inject]
        private NumericalInputMultiplexer inputMultiplexer;

        #endregion

        [Header("AlphaQuiz Dependencies")]
        [SerializeField]
        private FeedbackPlayer feedbackPlayer;
        [SerializeField]
        private AlphaNumberTextDisplay text;
        [SerializeField]
        private string humanizedText = "";
        [Header("Anim params")]
        [SerializeField]
        private float beforeBumpDelay = .5f;
        [SerializeField]
        private float inputDelay = 1f;
        [SerializeField]
        private float afterAnswerDelay = .5f;

        [Header("Debug")]
        [SerializeField]
        private int currentValue;
        [SerializeField]
        private Humanizer.DisplayTypeEnum displayType;

        protected override void StartInternal() {
            base.StartInternal();
            // The display starts empty until AnimateNewText supplies the round's text.
            text.Text = "";
        }

        public override void ComputeConfig(AlphaNumber2QuizConfig config) {
            base.ComputeConfig(config);

            EnumUtilility.TryParse(config.DisplayType, out displayType);
            if (!string.IsNullOrEmpty(config.QuizValue)) {
                if (FractionTextUtil.IsNamedFraction(config.QuizValue)) {
                    int a = 1, b = 1, c = 1;

                    FractionTextUtil.ReadNamedFractionAndNumber(ref a, ref b, ref c, config.QuizValue);
                    humanizedText = FractionTextUtil.ComputeNamedFractionSentence(a, b, c);
                    // a * c is computed before dividing by b with integer division, so a=3, c=2,
                    // b=4 gives 6 / 4 = 1.
                    currentValue = a * c / b;
                } else {
                    humanizedText = EquationQuizUtility.DisplayEquation(config.QuizValue, displayType);
                    // The solved equation is rounded to the nearest integer because the answer is
                    // compared with a whole-number input.
                    currentValue = Mathf.RoundToInt(EquationQuizUtility.SolveEquation(config.QuizValue));
                }
            } else {
                // Unity's integer Random.Range excludes the maximum, so with the defaults 0 and
                // 100 the value is 0 to 99.
                currentValue = Random.Range(config.ValueMin, config.ValueMax);
                humanizedText = currentValue.Humanize(displayType);
            }

            StartCoroutine(AnimateNewText());
        }

        private IEnumerator AnimateNewText() {
            yield return new WaitForSeconds(beforeBumpDelay);
            text.AnimateText(humanizedText);
            yield return new WaitForSeconds(inputDelay);
            OpenInputAndRequest();
        }

        /// <summary>
        /// Declared async void so callers don't wait on it; after each wrong answer it calls itself
        /// to ask again, until a right answer or a hidden input ends the loop.
        /// </summary>
        private async void OpenInputAndRequest() {
            (bool hide, uint input) = await inputMultiplexer.RequestInput((uint)currentValue);

            if (hide) { }// Do nothing if the input has been hidden
            else if (currentValue == (int)input) {
                // Right answer ! Feedback and next
                StartCoroutine(AnimateRightAnswer());
            } else {
                // Wrong answer ! Feedback and back
                WrongAnswer();
                errorNotifier.DisplayError();
                OpenInputAndRequest();
            }
        }

        private IEnumerator AnimateRightAnswer() {
            // The input is hidden before the feedback plays, and RightAnswer is reported only
            // after afterAnswerDelay.
            inputMultiplexer.Hide<uint>();
            feedbackPlayer.Play();
            yield return new WaitForSeconds(afterAnswerDelay);
            RightAnswer();
        }
    }
}
