/*
 * Base achievement component holding an enabled flag, which Achievement.Evaluate uses to skip
 * evaluators, and a back-reference to its achievement that stays null until Initialize is called.
 */
using UnityEngine;
using VALROVIA.Entities;

namespace VALROVIA.Achievements
{
    public class AchievementComponent : ScriptableEntityComponent, IAchievementComponent
    {
        protected IAchievement achievement;
        [SerializeField]
        protected bool enabled = true;

        public bool Enabled { get => enabled; set => enabled = value; }
        public IAchievement Achievement => achievement;

        public void Initialize(IAchievement achievement)
        {
            this.achievement = achievement;
        }
    }
}
