/*
 * Runs an equivalence quiz in which a fixed left circle shows a fraction and the player edits the
 * right circle to match its value. ComputeConfig stores the config, calls SetupQuestion and then
 * shows the localized question. SetupQuestion rebuilds both circles, records the left value in
 * quizValue and subscribes Answer to the text box's onValidate. Each validation runs Answer, and
 * AnswerAnim plays feedback before calling RightAnswer or WrongAnswer on the base controller.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.FractionTool;
using TalreLin.School.Utilities;
using Zenject;
using VALROVIA.FractionTool.Circle;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Activities.Quiz.Views;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.AccountServices.Localization;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.FractionShapeEquivalence_Quiz
{
    public class FractionShapeEquivalence_Quiz : ActivityQuizController<FractionShapeEquivalenceQuizConfig>
    {
        [Inject]
        DiContainer factory;

        [SerializeField]
        CircleFractionable circle_Prefab;
        [SerializeField]
        CircleFractionable circle_ND_Prefab;
        [SerializeField]
        CircleFractionable circle_N_Prefab;
        [SerializeField]
        CircleFractionable circle_D_Prefab;

        [SerializeField]
        FractionShapeEquivalenceQuizConfig currentConf;
        [SerializeField]
        ActivityQuizTextBoxView quizTextBox;
        [SerializeField]
        FeedbackPlayer animEnd;


        [SerializeField]
        GameObject rootLeft;
        [SerializeField]
        GameObject rootRight;

        [SerializeField]
        CircleFractionable currentCircleLeft;
        [SerializeField]
        CircleFractionable currentCircleRight;

        /// <summary>
        /// CreateCircle applies this value; it stays 5 until StartInternal sets it to a quarter of
        /// the visible width.
        /// </summary>
        float circleDiameter = 5;

        float quizValue;


        protected override void StartInternal()
        {
            base.StartInternal();
            // Visible world width: orthographic size 5 at aspect 16/9 gives 17.78, so the roots
            // sit at ±3.56 and circles get diameter 4.44.
            float width = Camera.main.orthographicSize * 2.0f * Camera.main.aspect;
            rootLeft.transform.position = new Vector3(-width * 0.2f, 0, 0);
            rootRight.transform.position = new Vector3(width * 0.2f, 0, 0);
            circleDiameter = width * 0.25f;
        }


        void Answer()
        {
            bool correct = false;
            // This is an exact float match, with both sides computed by the same float division.
            // So 2/4 against 1/2 gives 0.5 == 0.5 and passes, while 2/5 against 1/2 fails. An
            // empty right circle is checked like any other value.
            float answerValue = (float)currentCircleRight.Numerator / (float)currentCircleRight.Denominator;
            correct = quizValue == answerValue;

            StartCoroutine(AnswerAnim(correct));
        }

        IEnumerator AnswerAnim(bool _correct)
        {
            if (_correct)
            {
                quizTextBox.GoodAnswer();
                // Answer is removed only on a correct answer, so validation stops once the
                // question is solved.
                quizTextBox.onValidate -= (Answer);
                animEnd.Play();
                // Waits until the feedback animation ends, then half a second more, before the
                // base controller moves on.
                while (animEnd.IsPlaying())
                    yield return null;
                yield return new WaitForSeconds(0.5f);
                RightAnswer();
            }
            else
            {

                // On a wrong answer, the error display, the sound and the text box run at once,
                // and WrongAnswer follows half a second later.
                errorNotifier.DisplayError();

                SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f);
                quizTextBox.WrongAnswer();
                yield return new WaitForSeconds(0.5f);
                WrongAnswer();
            }
        }

        public override void ComputeConfig(FractionShapeEquivalenceQuizConfig config)
        {
            base.ComputeConfig(config);
            currentConf = config;
            string question = LegacyLocalizationManager.Get("Gym.Activity.FractionShapeEquivalence.CreateEquivalence");
            // SetupQuestion reads currentConf, so it must run after the assignment above.
            SetupQuestion();
            quizTextBox.DisplayQuestion(question, "");
        }


        void SetupQuestion()
        {
            rootLeft.ClearAllChild();
            rootRight.ClearAllChild();
            // The left circle is always built without controllers; only the right circle can be
            // edited.
            currentCircleLeft = CreateCircle(currentConf.CircleConfigLeft, false, false, rootLeft.transform);
            currentCircleRight = CreateCircle(currentConf.CircleConfigRight, currentConf.NumeratorController, currentConf.DenominatorController, rootRight.transform);

            // Denominators are raised to at least 1 so the division below cannot divide by zero.
            currentCircleLeft.SetFraction(currentConf.NumeratorLeft, Mathf.Max(1, currentConf.DenominatorLeft));
            currentCircleRight.SetFraction(currentConf.NumeratorRight, Mathf.Max(1, currentConf.DenominatorRight));

            // Read back from the circle rather than the config, so any adjustment SetFraction
            // makes is included.
            float correctAnswer = (float)currentCircleLeft.Numerator / (float)currentCircleLeft.Denominator;
            quizValue = correctAnswer;


            // Added on every SetupQuestion call and removed only in the correct branch of
            // AnswerAnim.
            quizTextBox.onValidate += (Answer);

        }


        CircleFractionable CreateCircle(string _confName, bool _numeratorConroller, bool _denominatorController, Transform _root)
        {
            CircleFractionable circlePerfab = GetCirclePrefab(_numeratorConroller, _denominatorController);
            CircleFractionable instance = factory.InstantiatePrefabForComponent<CircleFractionable>(circlePerfab);
            instance.transform.SetParent(_root);

            instance.transform.localPosition = Vector3.zero;
            instance.transform.localScale = Vector3.one;

            // Loads from the FractionShapeCompareQuiz resource folder, the same folder the compare
            // quiz uses. A missing asset leaves the configurator's own config in place.
            CircleFractionConfig circleConfig = Resources.Load<CircleFractionConfig>("FractionShapeCompareQuiz/" + _confName);
            CircleFractionConfigurator configurator = instance.gameObject.GetComponentRecu<CircleFractionConfigurator>();
            if (configurator != null)
            {
                if (circleConfig != null)
                    configurator.circleConfig = circleConfig;

                configurator.ConfigureCircle();
            }

            instance.SetDiameter(circleDiameter);

            return instance;
        }

        /// <summary>
        /// Both flags select circle_ND_Prefab, the denominator flag alone selects circle_D_Prefab,
        /// the numerator flag alone selects circle_N_Prefab, and neither selects circle_Prefab.
        /// </summary>
        CircleFractionable GetCirclePrefab(bool _numeratorConroller, bool _denominatorController)
        {
            CircleFractionable res = circle_Prefab;

            if (_numeratorConroller && _denominatorController)
            {
                res = circle_ND_Prefab;
            }
            else if (!_numeratorConroller && _denominatorController)
            {
                res = circle_D_Prefab;
            }
            else if (_numeratorConroller && !_denominatorController)
            {
                res = circle_N_Prefab;
            }

            return res;
        }
    }
}
