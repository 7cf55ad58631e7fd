/*
 * Runs one fraction-shape question from a FractionShapeQuizConfig. ComputeConfig stores the target
 * fraction and the mode and builds the question text, then SetupQuestion spawns a circle and wires
 * the validate button. In MANIPULATIVE mode the learner shapes the circle to match a fraction
 * shown in the text, and in QUIZ mode the learner reads the circle and types the fraction on the
 * keyboard. Either validate handler passes a numerator and a denominator to the AnswerQuestion
 * coroutine, which compares them with the target and ends with RightAnswer or WrongAnswer from the
 * base controller.
 */
using TalreLin.AccountServices;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.FractionTool.Circle;
using Zenject;

namespace TalreLin.School.Activities.FractionShape_Quiz
{
    public class FractionShape_Quiz : ActivityQuizController<FractionShapeQuizConfig>
    {
        /// <summary>
        /// Selects where the answer is read from: the circle in MANIPULATIVE mode, the fraction
        /// keyboard in QUIZ mode.
        /// </summary>
        public enum FractionShapeQuizType
        {
            MANIPULATIVE, QUIZ
        }

        [Inject]
        private DiContainer factory = null;

        [SerializeField]
        private FractionKeyboard fractionKeyboard = null;

        [SerializeField]
        private ActivityQuizTextBoxView quizTextBox = null;

        [SerializeField]
        private FeedbackPlayer animEnd = null;

        [SerializeField]
        private FractionShapeQuizType currentQuizType = FractionShapeQuizType.MANIPULATIVE;

        [SerializeField]
        private CircleFractionable circle_Prefab = null;

        [SerializeField]
        private CircleFractionable circle_ND_Prefab = null;
        [SerializeField]
        private CircleFractionable circle_N_Prefab = null;
        [SerializeField]
        private CircleFractionable circle_D_Prefab = null;

        [SerializeField]
        private FractionTextCover fractionTextCover = null;

        [SerializeField]
        private GameObject rootCircle = null;

        [SerializeField]
        private CircleFractionable currentCircle = null;

        private int numeratorQuiz;
        private int denominatorQuiz;

        /// <summary>
        /// When true, any fraction of equal value counts as right; otherwise both parts must match
        /// exactly.
        /// </summary>
        private bool allowEquivalentFraction;

        FractionShapeQuizConfig currentConf;

        public override void ComputeConfig(FractionShapeQuizConfig config)
        {
            base.ComputeConfig(config);
            // The keyboard is hidden first and is shown again only by SetupQuestion in QUIZ mode.
            fractionKeyboard.gameObject.SetActive(false);
            currentConf = config;

            allowEquivalentFraction = currentConf.AllowEquilavent;
            // MANIPULATIVE is passed as the fallback for this parse.
            currentQuizType = EnumUtilility.Parse<FractionShapeQuizType>(currentConf.QuizType, FractionShapeQuizType.MANIPULATIVE);
            numeratorQuiz = currentConf.NumeratorQuiz;
            denominatorQuiz = currentConf.DenominatorQuiz;

            // Both calls below depend on currentQuizType, so they must come after the parse above.
            string question = ComputeQuestion(currentConf);
            SetupQuestion();
            quizTextBox.DisplayQuestion(question, "");
        }

        private string ComputeQuestion(FractionShapeQuizConfig _conf)
        {
            string returned = "";
            if (currentQuizType == FractionShapeQuizType.MANIPULATIVE)
            {
                int start = 0;
                int end = 0;
                returned = LegacyLocalizationManager.Get("Gym.Activity.Quiz.Make");
                returned += " : ";
                // The indices mark where the fraction sits in the question so the text cover can
                // lie over it, and end is inclusive. With a 10-character prefix including " : "
                // and a target of 3/4, start is 10 and end is 12.
                start = returned.Length;
                returned += _conf.NumeratorQuiz.ToString() + "/" + _conf.DenominatorQuiz.ToString();
                end = returned.Length - 1;
                fractionTextCover.SetCoverIndex(start, end);
            }
            else if (currentQuizType == FractionShapeQuizType.QUIZ)
            {
                // The QUIZ text shows no fraction, so the cover indices keep their previous
                // values.
                returned = LegacyLocalizationManager.Get("Gym.Activity.Quiz.HowMuch");
            }
            return returned;
        }

        private void SetupQuestion()
        {
            SetupCircle(currentConf);
            currentCircle.SetFraction(currentConf.NumeratorCircle, currentConf.DenominatorCircle);

            if (currentQuizType == FractionShapeQuizType.MANIPULATIVE)
            {
                // Handlers are added with +=, and AnswerQuestion removes them only after a right
                // answer.
                quizTextBox.onValidate += AnswerManipulativ;
                fractionTextCover.SetFraction(currentConf.NumeratorQuiz, currentConf.DenominatorQuiz);
                fractionTextCover.gameObject.SetActive(true);
            }
            else if(currentQuizType == FractionShapeQuizType.QUIZ)
            {
                fractionTextCover.gameObject.SetActive(false);
                fractionKeyboard.gameObject.SetActive(true);
                // The keyboard starts at 0/0 and raises its event; the learner builds the answer
                // from there.
                fractionKeyboard.SetFraction(0, 0);
                quizTextBox.onValidate += AnswerQuiz;
            }
        }

        private void SetupCircle(FractionShapeQuizConfig _conf)
        {
            // Any circle from an earlier question is removed before the new one is created under
            // rootCircle.
            rootCircle.ClearAllChild();
            currentCircle = null;
            var prefab = GetCirclePrefab(_conf.NumeratorController, _conf.DenominatorController);
            // The circle is instantiated through the Zenject container so its own injected fields
            // are filled.
            currentCircle = factory.InstantiatePrefabForComponent<CircleFractionable>(prefab);
            currentCircle.transform.SetParent(rootCircle.transform);
            currentCircle.transform.localPosition = new Vector3(0, 0.5f, 0);
            currentCircle.transform.localScale = Vector3.one;

            var circleConfigure = currentCircle.gameObject.GetComponentRecu<CircleFractionConfigurator>();
            // The name resolves to a CircleFractionConfig in the FractionShapeQuiz resources
            // folder. An empty name or a failed load keeps the configurator's existing config.
            if(!string.IsNullOrEmpty(_conf.CircleConfig))
            {
                var circleConfig = Resources.Load<CircleFractionConfig>("FractionShapeQuiz/" + _conf.CircleConfig);
                if(circleConfig != null)
                {
                    circleConfigure.circleConfig = circleConfig;
                }
            }
            // ConfigureCircle runs in every case, so the circle is set up even when there is no
            // override.
            circleConfigure.ConfigureCircle();

            currentCircle.SetFraction(_conf.NumeratorCircle, _conf.DenominatorCircle);
        }

        /// <summary>
        /// This is a coroutine so the success animation, or the pause after a wrong answer, can
        /// finish before the base controller is told.
        /// </summary>
        IEnumerator AnswerQuestion(int _numerator, int _denominator)
        {
            bool isOk = false;
            if (allowEquivalentFraction)
            {
                // Equivalence compares the two quotients as floats. A target of 1/2 and an answer
                // of 2/4 both give 0.5, so the difference is 0 and the answer is accepted.
                isOk = Mathf.Abs(((float)numeratorQuiz / denominatorQuiz) - ((float)_numerator / _denominator)) < Mathf.Epsilon;
            }
            else
            {
                isOk = _numerator == numeratorQuiz && _denominator == denominatorQuiz;
            }

            if (isOk)
            {
                // Both handlers are removed, whichever one was added, so later validate presses do
                // nothing for this question.
                quizTextBox.onValidate -= AnswerManipulativ;
                quizTextBox.onValidate -= AnswerQuiz;
                fractionKeyboard.gameObject.SetActive(false);
                animEnd.Play();

                // Waits frame by frame until the feedback animation stops before reporting
                // success.
                while (animEnd.IsPlaying())
                {
                    yield return null;
                }
                RightAnswer();
            }
            else
            {
                errorNotifier.DisplayError();
                SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f, false);
                quizTextBox.WrongAnswer();
                // The half-second delay lets the error sound and the text feedback play before
                // WrongAnswer.
                yield return new WaitForSeconds(0.5f);
                WrongAnswer();
            }
            yield break;
        }

        private void AnswerQuiz()
        {
            StartCoroutine(AnswerQuestion(fractionKeyboard.Numerator, fractionKeyboard.Denominator));
        }

        private void AnswerManipulativ()
        {
            StartCoroutine(AnswerQuestion(currentCircle.Numerator, currentCircle.Denominator));
        }

        /// <summary>
        /// Picks the circle prefab from the parts the learner may change: both gives
        /// circle_ND_Prefab, the denominator alone gives circle_D_Prefab, the numerator alone gives
        /// circle_N_Prefab, and neither gives circle_Prefab.
        /// </summary>
        private CircleFractionable GetCirclePrefab(bool _numeratorConroller, bool _denominatorController)
        {
            CircleFractionable returned = circle_Prefab;
            if (_numeratorConroller && _denominatorController)
            {
                returned = circle_ND_Prefab;
            }
            else if (!_numeratorConroller && _denominatorController)
            {
                returned = circle_D_Prefab;
            }
            else if (_numeratorConroller && !_denominatorController)
            {
                returned = circle_N_Prefab;
            }
            return returned;
        }
    }
}
