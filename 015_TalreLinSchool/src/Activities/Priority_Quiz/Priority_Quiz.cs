/*
 * Runs the operator-priority quiz. The expression hack controller plays each expression and raises
 * success or failure events. This controller turns those events into quiz answers and keeps an
 * error count for each configuration. When errorMax is reached, the step counts as wrong and the
 * star bar is locked, and the next success moves on without a right answer.
 */
using DG.Tweening;
using TalreLin.School.Activities.Priority_Quiz.ExpressionHack.Controllers;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using valrovia.Expressions;
using Zenject;

namespace TalreLin.School.Activities.Priority_Quiz
{
    public class Priority_Quiz : ActivityQuizController<PriorityQuizConfig>
    {
        [SerializeField]
        private ExpressionHackController controller;
        [SerializeField]
        private int errorMax = 3;

        bool initialized = false;

        int errorCount = 0;

        #region unity lifecycle
        protected override void StartInternal()
        {
            base.StartInternal();

            // Subscribed after base start-up and removed in OnDestroy, so the controller does not
            // call back into a destroyed quiz.
            controller.onTargetSuccessBegin += OnHackTargetSuccessBegin;
            controller.onTargetFailure += OnHackTargetFailure;
        }

        private void OnDestroy()
        {
            controller.onTargetSuccessBegin -= OnHackTargetSuccessBegin;
            controller.onTargetFailure -= OnHackTargetFailure;
        }
        #endregion

        #region Controller Rules
        void OnHackTargetSuccessBegin()
        {
            // Reached after errorMax failures: the quiz moves to the next step without a right
            // answer, unlocks the star bar and resets the count.
            if (errorCount >= errorMax)
            {
                progressionController.AddStep(m_NextStep, true);
                m_StarBar.Unlock();
                errorCount = 0;
            }
            else
            {
                RightAnswer();
                // On the last configuration the controller's success view is hidden.
                if (progressionController.CurrentConfig == progressionController.Configs.Last())
                {
                    controller.Success.SetVisible(false);
                }
            }
        }

        void OnHackTargetFailure()
        {
            // The count goes up before the check: with errorMax 3, failures one and two only
            // record an error, and the third counts as a wrong answer and locks the star bar.
            if (++errorCount >= errorMax)
            {
                WrongAnswer();
                m_StarBar.Lock();
            }
            else
            {
                TrackError();
            }
        }
        #endregion
        #region ActivityController implementation

        public override void ComputeConfig(PriorityQuizConfig config)
        {
            base.ComputeConfig(config);

            // Each new expression starts with no errors.
            errorCount = 0;

            // Passes the configuration's expression to the hack controller as the new target.
            controller.SetHackTarget(new Expression(config.Expression), true, true);

        }

        #endregion
    }
    public class PriorityQuizConfig : ActivityQuizConfig
    {
        public string Expression { get; set; }
        public bool ConsiderNonDiacriticParenthesis { get; set; }
        public int MaxHints { get; set; }

        /// <summary>
        /// Defaults: ConsiderNonDiacriticParenthesis is true and MaxHints is 3.
        /// </summary>
        public PriorityQuizConfig()
        {
            ConsiderNonDiacriticParenthesis = true;
            MaxHints = 3;
        }
    }
}
