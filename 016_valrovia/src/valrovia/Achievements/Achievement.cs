/*
 * Defines a ScriptableObject achievement. Its accomplished and seen flags are its saved state, and
 * its attached components decide whether it has been earned. Initialize gives each
 * AchievementComponent a reference back to this achievement. That must happen before Evaluate,
 * because some evaluators reach their sibling components through that reference. Evaluate combines
 * the enabled IAchievementEvaluator components with And or Or. GetState and SetState copy the two
 * flags to and from an AchievementData record keyed by the asset name.
 */
using System;
using System.Linq;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.Entities;
using Zenject;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// General purpose achievement. The achievement state and type of the underlying condition
    /// determines the outcome of the achievement. To create a customized achievement, a new achievement component
    /// should be implemented that evaluates the state of the achievement.
    /// </summary>
    [CreateAssetMenu(fileName = "Achievement", menuName = "Achievements/Achievement")]
    public class Achievement : ScriptableEntity<AchievementComponent>, IAchievement, IInitializable
    {
        /// <summary>
        /// Selects how Evaluate combines the results of the enabled evaluator components.
        /// </summary>
        public enum LogicEvaluator
        {
            And,
            Or,
        }

        [Header("State")]
        [SerializeField] bool accomplished;
        [SerializeField] bool seen;

        [Header("Parameters")]
        [SerializeField] LogicEvaluator logicEvaluator = LogicEvaluator.And;
        [SerializeField] AchievementThumbnailType thumbnailType = AchievementThumbnailType.Image;
        [SerializeField] Sprite icon, image;
        [SerializeField] string description;
        [SerializeField] AudioClip audio;

        /// <summary>
        /// The asset name is the identifier written into AchievementData, so renaming the asset
        /// changes the key its saved state is stored under.
        /// </summary>
        public string Guid => name;

        public bool DontUnload { get; set; }

        public bool Accomplished => accomplished;

        public bool Seen => seen;

        public AchievementThumbnailType ThumbnailType
        {
            get => thumbnailType;
            set => thumbnailType = value;
        }

        public string Description
        {
            get => description;
            set => description = value;
        }

        public Sprite Icon
        {
            get => icon;
            set => icon = value;
        }

        public Sprite Image
        {
            get => image;
            set => image = value;
        }

        public AudioClip Audio
        {
            get => audio;
            set => audio = value;
        }        

        /// <summary>
        /// Throws on a second call, so callers must check Accomplished first; only SetState can
        /// clear the flag again.
        /// </summary>
        public void Achieve()
        {
            if(accomplished)
            {
                throw new InvalidOperationException($"{this} already accomplished");
            }
            accomplished = true;
        }

        public override string ToString()
        {
            return $"Achievement('{name}')";
        }

        /// <summary>
        /// Overwrites both flags directly without going through Achieve, so restoring a saved
        /// accomplished state never throws.
        /// </summary>
        public void SetState(AchievementData state)
        {
            accomplished = state.accomplished;
            seen = state.seen;
        }  
        
        public AchievementData GetState()
        {
            return new AchievementData() { guid = Guid, accomplished = accomplished, seen =  seen };
        }

        /// <summary>
        /// Evaluate the achievement. This method should be invoked when checking the condition to achieve
        /// this achievement.
        /// </summary>
        /// <returns></returns>
        public bool Evaluate()
        {
            // This is a deferred query: the evaluators are found and filtered only when All or Any
            // enumerates them below.
            var evaluators = this.GetComponents<IAchievementEvaluator>().Where(e => e.Enabled);
            bool achieved = false;
            switch(logicEvaluator)
            {
                case LogicEvaluator.And:
                    // All stops at the first false and returns true for an empty set, so under And
                    // an achievement with no enabled evaluators counts as achieved.
                    achieved = evaluators.All(evaluator => evaluator.Evaluate());
                    break;
                case LogicEvaluator.Or:
                    // Any stops at the first true and returns false for an empty set, so under Or
                    // an achievement with no enabled evaluators is never achieved.
                    achieved = evaluators.Any(evaluator => evaluator.Evaluate());
                    break;
            }

            return achieved;
        }        

        /// <summary>
        /// Intialize each IAchievementComponent with this achievement.
        /// </summary>
        public void Initialize()
        {
            foreach(var comp in this.GetComponents<AchievementComponent>())
            {
                // Sets the protected achievement field that evaluators such as
                // AchievementComparableEvaluator read; until this runs, that field is null.
                comp.Initialize(this);
            }
        }

        public void Dispose()
        {
        }
    }
}
