using System;
using UnityEngine;

namespace VALROVIA.Achievements
{
    public static class IAchievementExtensions
    {
        /// <summary>
        /// Compares Target against the state read from the evaluator's Source.
        /// </summary>
        public static bool Evaluate<T>(this IAchievementStateEvaluator<T> evaluator)
        {
            return evaluator.Target.Equals(evaluator.Source.GetState());
        }
    }
}
