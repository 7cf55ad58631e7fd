/*
 * Runs a two-circle fraction quiz in one of two modes. ComputeConfig reads the config, chooses
 * COMPARE or CREATE, and builds the localized question. It then rebuilds a fixed left circle and a
 * right circle whose prefab depends on which controllers the config enables. SetupQuestion stores
 * in quizValue the value each answer is tested against and wires the input for the mode. In
 * COMPARE the fraction picker sends the clicked circle to AnswerCompare; in CREATE the text box's
 * validate button calls AnswerCreate. Both routes end in AnswerAnim, which plays feedback and then
 * calls RightAnswer or WrongAnswer on the base controller.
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
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FracionShapeCompare_Quiz
{
    public partial class FracionShapeCompare_Quiz : ActivityQuizController<FracionShapeCompareQuizConfig>
    {
        [Inject]
        DiContainer factory;
        [Inject]
        IInputEventSystem inputEventsystem;

        [SerializeField]
        InputEventControllerFractionPicker inputFractionPicker;

        [SerializeField]
        FractionShapeCompareQuizType currentQuizType = FractionShapeCompareQuizType.COMPARE;

        [SerializeField]
        CircleFractionable circle_Prefab;
        [SerializeField]
        CircleFractionable circle_ND_Prefab;
        [SerializeField]
        CircleFractionable circle_N_Prefab;
        [SerializeField]
        CircleFractionable circle_D_Prefab;

        [SerializeField]
        FracionShapeCompareQuizConfig currentConf;
        [SerializeField]
        ActivityQuizTextBoxView quizTextBox;
        [SerializeField]
        FeedbackPlayer animEnd;


        [SerializeField]
        GameObject rootLeft;
        [SerializeField]
        GameObject rootMiddle;
        [SerializeField]
        GameObject rootRight;

        [SerializeField]
        CircleFractionable currentCircleLeft;
        [SerializeField]
        CircleFractionable currentCircleRight;

        /// <summary>
        /// CreateCircle applies this value; it stays 5 until StartInternal replaces it with a
        /// quarter of the visible width.
        /// </summary>
        float circleDiameter = 5;

        /// <summary>
        /// Set in SetupQuestion: the smaller circle's value when the bigger one is wanted, the
        /// larger value when the smaller one is wanted, or the left circle's value in CREATE mode.
        /// </summary>
        float quizValue;


        protected override void StartInternal()
        {
            base.StartInternal();
            inputFractionPicker.onFracionPicked += OnIFractionPicked;
            // Visible world width of the orthographic main camera. With orthographicSize 5 and
            // aspect 16/9 it is 17.78, so the roots sit at x = ±3.56 and circles get diameter
            // 4.44.
            float width = Camera.main.orthographicSize * 2.0f * Camera.main.aspect;
            rootLeft.transform.position = new Vector3(-width * 0.2f, 0, 0);
            rootRight.transform.position = new Vector3(width * 0.2f, 0, 0);
            circleDiameter = width * 0.25f;
        }


        protected void OnIFractionPicked(IFraction _fraction)
        {
            AnswerCompare(_fraction);
        }

        void AnswerCompare(IFraction _fraction)
        {
            bool correct = false;
            float answerValue = (float)_fraction.Numerator / (float)_fraction.Denominator;

            // A zero sign counts as "bigger", which matches the Biggest question key. With left
            // 1/2, right 3/4 and a positive sign, quizValue is 0.5: picking 3/4 gives 0.75 > 0.5
            // and is correct, while picking 1/2 fails because the test is strict. If both circles
            // hold the same value, no pick passes.
            if (currentConf.CompareSign >= 0)
                correct = answerValue > quizValue;
            else if (currentConf.CompareSign < 0)
                correct = answerValue < quizValue;

            StartCoroutine(AnswerAnim(correct));
        }

        void AnswerCreate()
        {
            // An empty right circle (numerator 0) is ignored, so pressing validate then gives no
            // feedback and reports no answer.
            if (currentCircleRight.Numerator > 0)
            {
                bool correct = false;
                float answerValue = (float)currentCircleRight.Numerator / (float)currentCircleRight.Denominator;

                // Unlike COMPARE, a zero sign here asks for an exact float match with the left
                // circle; for example, 2/4 against 1/2 gives 0.5 == 0.5.
                if (currentConf.CompareSign > 0)
                    correct = answerValue > quizValue;
                else if (currentConf.CompareSign < 0)
                    correct = answerValue < quizValue;
                else if (currentConf.CompareSign == 0)
                    correct = answerValue == quizValue;

                StartCoroutine(AnswerAnim(correct));
            }
        }

        IEnumerator AnswerAnim(bool _correct)
        {
            if (_correct)
            {
                // On a correct answer, further picks and validations are cut off before the end
                // animation plays.
                inputEventsystem.UnselectInputHandler(inputFractionPicker);
                quizTextBox.GoodAnswer();
                quizTextBox.onValidate -= (AnswerCreate);
                animEnd.Play();
                // Waits frame by frame until the feedback animation ends, then half a second more,
                // before the base controller moves on.
                while (animEnd.IsPlaying())
                    yield return null;
                yield return new WaitForSeconds(0.5f);
                RightAnswer();
            }
            else
            {
                // On a wrong answer, the text box, the error notifier and the sound run at once,
                // and WrongAnswer follows half a second later; the picker stays selected.
                quizTextBox.WrongAnswer();
                errorNotifier.DisplayError();

                SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f);
                yield return new WaitForSeconds(0.5f);
                WrongAnswer();
            }
        }

        public override void ComputeConfig(FracionShapeCompareQuizConfig config)
        {
            base.ComputeConfig(config);
            currentConf = config;
            // An unknown QuizType string falls back to COMPARE. This must come before
            // ComputeQuestion and SetupQuestion, which both branch on currentQuizType.
            currentQuizType = EnumUtilility.Parse<FractionShapeCompareQuizType>(currentConf.QuizType, FractionShapeCompareQuizType.COMPARE);
            string question = ComputeQuestion(currentConf);
            // SetupQuestion reads currentConf, so it must run after the assignment above.
            SetupQuestion();
            quizTextBox.DisplayQuestion(question, "");
        }


        string ComputeQuestion(FracionShapeCompareQuizConfig _conf)
        {
            string question = "";

            // The key is a fixed prefix plus a suffix chosen by the sign. CompareSign 3 in CREATE
            // gives "...CreateBigger", and CompareSign 0 in COMPARE gives "...FindBiggest". For
            // any other quiz type, the question stays empty.
            if (currentQuizType == FractionShapeCompareQuizType.CREATE)
            {
                string key = "Gym.Activity.FractionShapeCompare.Create";
                if (_conf.CompareSign == 0)
                    key += "Equal";
                else if (_conf.CompareSign > 0)
                    key += "Bigger";
                else if (_conf.CompareSign < 0)
                    key += "Smaller";


                question = LegacyLocalizationManager.Get(key);
            }
            else if (currentQuizType == (FractionShapeCompareQuizType.COMPARE))
            {
                string key = "Gym.Activity.FractionShapeCompare.Find";

                if (_conf.CompareSign >= 0)
                    key += "Biggest";
                else if (_conf.CompareSign < 0)
                    key += "Smallest";

                question = LegacyLocalizationManager.Get(key);
            }

            return question;
        }


        void SetupQuestion()
        {
            // Removes the previous question's circles before the new ones are built.
            rootLeft.ClearAllChild();
            rootRight.ClearAllChild();
            // The left circle is always built with both controller flags false, so only the right
            // circle can be edited.
            currentCircleLeft = CreateCircle(currentConf.CircleConfigLeft, false, false, rootLeft.transform);
            currentCircleRight = CreateCircle(currentConf.CircleConfigRight, currentConf.NumeratorController, currentConf.DenominatorController, rootRight.transform);

            // Denominators are raised to at least 1 so the divisions below never divide by zero; a
            // config denominator of 0 becomes 1.
            currentCircleLeft.SetFraction(currentConf.NumeratorLeft, Mathf.Max(1, currentConf.DenominatorLeft));
            currentCircleRight.SetFraction(currentConf.NumeratorRight, Mathf.Max(1, currentConf.DenominatorRight));

            // Values are read back from the circles rather than the config, so any adjustment
            // SetFraction makes is included.
            float correctAnswerLeft = (float)currentCircleLeft.Numerator / (float)currentCircleLeft.Denominator;
            float correctAnswerRight = (float)currentCircleRight.Numerator / (float)currentCircleRight.Denominator;

            if (currentQuizType == (FractionShapeCompareQuizType.COMPARE))
            {
                if (currentConf.CompareSign >= 0)
                    quizValue = Mathf.Min(correctAnswerLeft, correctAnswerRight);
                else if (currentConf.CompareSign < 0)
                    quizValue = Mathf.Max(correctAnswerLeft, correctAnswerRight);

                // COMPARE answers come from clicks, so the picker is selected and the validate
                // button is turned off.
                inputEventsystem.SelectInputHandler(inputFractionPicker);
                quizTextBox.EnableValidateButton(false);
            }
            else if (currentQuizType == FractionShapeCompareQuizType.CREATE)
            {
                // CREATE judges the right circle against the left one.
                quizValue = correctAnswerLeft;

                quizTextBox.EnableValidateButton(true);
                // Subscribed once per setup and removed on a correct answer.
                quizTextBox.onValidate -= (AnswerCreate);
                quizTextBox.onValidate += (AnswerCreate);
            }
        }


        CircleFractionable CreateCircle(string _confName, bool _numeratorConroller, bool _denominatorController, Transform _root)
        {
            CircleFractionable circlePerfab = GetCirclePrefab(_numeratorConroller, _denominatorController);
            // Instantiated through the Zenject container so the new circle's injected members are
            // filled.
            CircleFractionable instance = factory.InstantiatePrefabForComponent<CircleFractionable>(circlePerfab);
            instance.transform.SetParent(_root);

            instance.transform.localPosition = Vector3.zero;
            instance.transform.localScale = Vector3.one;

            // Loads a CircleFractionConfig from the FractionShapeCompareQuiz resource folder. If
            // none is found, the configurator keeps its own circleConfig but still runs
            // ConfigureCircle.
            CircleFractionConfig circleConfig = Resources.Load<CircleFractionConfig>("FractionShapeCompareQuiz/" + _confName);
            CircleFractionConfigurator configurator = instance.gameObject.GetComponentRecu<CircleFractionConfigurator>();
            if (configurator != null)
            {
                if (circleConfig != null)
                    configurator.circleConfig = circleConfig;

                configurator.ConfigureCircle();
            }

            // The diameter is applied last, after configuration.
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
