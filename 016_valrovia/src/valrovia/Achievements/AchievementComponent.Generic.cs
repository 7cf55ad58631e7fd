/*
 * Generic achievement component that is source, target and evaluator for one value type at once.
 * An injected IStateable<T> supplies the live state, and a serialized target holds the value to
 * reach. Evaluate compares the two with Equals or CompareTo, depending on the equivalence mode.
 * PullState copies the live state into the target, and PushState writes the target back into the
 * source.
 */
using System;
using UnityEngine;
using VALROVIA.Core;
using Zenject;

namespace VALROVIA.Achievements
{
    public abstract class AchievementComponent<T> : 
        AchievementComponent, 
        IAchievementStateEvaluator<T>, IAchievementTarget<T>, IAchievementSource<T>, IAchievementEvaluator,
        IAchievementStatePuller<T>, IAchievementStatePusher<T>
        where T : IEquatable<T>, IComparable<T>
    {
        [Inject]
        IStateable<T> source;
        [SerializeField]
        T target;
        [SerializeField]
        AchievementEquivalenceMode equivalenceMode;

        public T Target
        {
            get => target;
            set => target = value;
        }

        public IStateable<T> Source
        {
            get => source;
            set => source = value;
        }

        public AchievementEquivalenceMode EquivalenceMode
        {
            get => equivalenceMode;
            set => equivalenceMode = value;
        }       

        public virtual bool Evaluate()
        {
            switch(equivalenceMode)
            {
                // An unrecognised mode value falls through to the Equatable comparison.
                default:
                case AchievementEquivalenceMode.Equatable:
                    // Throws if no IStateable<T> was injected or assigned through Source.
                    return source.GetState().Equals(target);
                case AchievementEquivalenceMode.Comparable:
                    return source.GetState().CompareTo(target) == 0;
            }
        }

        public void PullState()
        {
            target = source.GetState();
        }

        public void PushState()
        {
            source.SetState(target);
        }
    }
}
