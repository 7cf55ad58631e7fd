/*
 * Passes when the number-bond sandbox's left and right groups of valuables add up to the
 * configured targets. The left sum is checked first, and a mismatch there ends the check before
 * the right side is read.
 */
using System.Collections.Generic;
using VALROVIA.Achievements;
using TalreLin.School.Activities.NumberBond2_Sandbox.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNbrBond : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField] private int m_TargetLeft;
        [SerializeField] private int m_TargetRight;

        public bool Evaluate()
        {
            NbrBondSbx2 nbrBondSbx2 = FindObjectOfType<NbrBondSbx2>();

            List<ValuableBase> lLeftNum = nbrBondSbx2.GetLLeft();
            int leftEquationValue = Sum(lLeftNum);
            if (m_TargetLeft != leftEquationValue)
            {
                return false;
            }

            List<ValuableBase> lRightObj = nbrBondSbx2.GetLRight();
            int rightEquationValue = Sum(lRightObj);
            if (m_TargetRight != rightEquationValue)
            {
                return false;
            }

            return true;
        }

        private int Sum(List<ValuableBase> valuables)
        {
            float total = 0;
            for (int i = 0; i < valuables.Count; i++)
            {
                total += valuables[i].Value;
            }

            // The float total is truncated toward zero, e.g. 2.5 and 1.25 give 3.75, which becomes
            // 3. An empty list gives 0.
            return (int) total;
        }
    }
}
