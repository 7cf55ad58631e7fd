/*
 * Checks a reproduced strategy. A validate press starts a short delayed evaluation, and presses
 * are ignored while one is pending. The answer is right when the current strategy equals any
 * parsed target, and wrong when it is empty or matches none.
 */
using System.Collections;
using System.Collections.Generic;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy;
using TalreLin.School.Activities.NumberlineStrategy_Sandbox;
using UnityEngine;

namespace TalreLin.School.Activities.NumberlineStrategy_Quiz.StrategyQuizzes
{
    public class ReproduceEquationStrategyQuiz : NumberLineStrategyQuizBase
    {
        private Coroutine evaluateCoroutine;

        protected override void QuizTextBoxValidate()
        {
            // A pending evaluation blocks repeated presses; the field is cleared when the
            // coroutine finishes.
            if (evaluateCoroutine is {})
            {
                return;
            }

            evaluateCoroutine = StartCoroutine(EvaluateCoroutine());
        }

        private IEnumerator EvaluateCoroutine()
        {
            yield return new WaitForSeconds(0.1f);
            if (Evaluate())
            {
                RightAnswer();
            }
            else
            {
                WrongAnswer();
            }

            evaluateCoroutine = null;
        }

        private bool Evaluate()
        {
            var currentStrategy = strategyManager.CurrentStrategy;
            // An empty strategy is always wrong, even if a target were empty.
            if (currentStrategy.Points.Count<1)
            {
                return false;
            }

            foreach (var targetStrategy in targetStrategies)
            {
                if (currentStrategy.Equals(targetStrategy))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
