/*
 * Delegates the check to the number-cut sandbox, asking whether the equation built from the two
 * configured targets is visible. The sandbox is found again on each call.
 */
using VALROVIA.Achievements;
using TalreLin.School.Activities.NumberCut_Sandbox;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNumberCut : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField] private int m_TargetLeft;
        [SerializeField] private int m_TargetRight;

        public bool Evaluate()
        {
            ScNumberCut_Sandbox sandbox = FindObjectOfType<ScNumberCut_Sandbox>();
            return sandbox.AchievmentEquationIsVisible(m_TargetLeft, m_TargetRight);
        }
    }
}
