using System;
using UnityEngine;

namespace VALROVIA.Achievements
{
    public static class IAchievementExtensions
    {
        /// <summary>
        /// Compares Target against the evaluator's Source property as a whole, not against a state
        /// read from it.
        /// </summary>
        public static bool Evaluate<T>(this IAchievementStateEvaluator<T> evaluator)
        {
            return evaluator.Target.Equals(evaluator.Source);
        }
    }
}
