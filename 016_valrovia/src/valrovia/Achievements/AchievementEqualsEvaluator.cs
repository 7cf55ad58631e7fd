/*
 * Evaluator that finds the owning achievement's IAchievementSource<T> and IAchievementTarget<T>
 * components, throwing if either is absent, and reports whether the source's current state equals
 * the target value.
 */
using UnityEngine;
using VALROVIA.Entities;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Compares the source and target equatable components for equality.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AchievementEqualsEvaluator<T> : AchievementComponent, IAchievementEvaluator
    {
        public bool Evaluate()
        {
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

            // T is unconstrained, so this calls object.Equals: value types are boxed, and
            // reference types without an override compare by reference.
            return source.Source.GetState().Equals(target.Target);
        }     
    }      
}
