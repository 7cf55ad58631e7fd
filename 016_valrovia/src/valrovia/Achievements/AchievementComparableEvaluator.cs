/*
 * Evaluator that finds the owning achievement's first IAchievementSource<T> and
 * IAchievementTarget<T> components and reports whether the source's current state compares equal
 * to the target value.
 */
using System;
using UnityEngine;
using VALROVIA.Entities;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Compares the source and target comparable components for equality.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AchievementComparableEvaluator<T> : AchievementComponent, IAchievementEvaluator where T : IComparable<T>
    {
        public bool Evaluate()
        {
            // Reads the achievement field, so Achievement.Initialize must have run on this
            // component first.
            var source = achievement.GetComponent<IAchievementSource<T>>();
            var target = achievement.GetComponent<IAchievementTarget<T>>();
            if(source == null)
            {
                throw new System.InvalidOperationException($"Source not found in achievement {achievement.Guid}");
            }
            if(target == null)
            {
                throw new System.InvalidOperationException($"Target not found in achievement {achievement.Guid}");
            }

            // Uses ordering (CompareTo returns 0) rather than Equals, so types whose two notions
            // of equality disagree can give a different result than AchievementEqualsEvaluator.
            return source.Source.GetState().CompareTo(target.Target) == 0;
        }        
    }      
}
