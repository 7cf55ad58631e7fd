/*
 * Passes only when a Meuleuse exists in the scene, holds a valuable, and that valuable's value
 * equals the target.
 */
using VALROVIA.Achievements;
using TalreLin.School.Core.Tools.Meuleuse;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNoomSbxH : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField] private int m_Target;

        public bool Evaluate()
        {
            Meuleuse meuleuse = FindObjectOfType<Meuleuse>();

            // Short-circuiting makes a missing tool or an empty tool return false rather than
            // throw.
            if (meuleuse != null
                && meuleuse.GetValuable() != null
                && meuleuse.GetValuable().Value == m_Target)
            {
                return true;
            }

            return false;
        }
    }
}
