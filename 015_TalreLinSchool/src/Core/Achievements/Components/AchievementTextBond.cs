/*
 * Checks a two-sided number bond: the summed values on the left and on the right of the scene's
 * NbrBondSbx2 must each equal a target.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Activities.NumberBond2_Sandbox.Scripts;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementTextBond : AchievementTextBase
    {
        /// <summary>
        /// The targets come from the inspector unless the formula is HALF. In that case Evaluate
        /// overwrites both with half the operand, e.g. 3 and 3 for 7 under integer division.
        /// </summary>
        [SerializeField]
        private int m_TargetLeft;
        [SerializeField]
        private int m_TargetRight;

        public override bool Evaluate()
        {
            FormulaType formulatype = GetFormulaType();
            string[] tab = m_Formula.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

            if (formulatype == FormulaType.Half)
            {
                m_TargetLeft = int.Parse(tab[1]) / 2;
                m_TargetRight = int.Parse(tab[1]) / 2;
            }

            var box = FindObjectOfType<NbrBondSbx2>();
            var left = box.GetLLeft();
            int total_left = Sum(left);
            if (m_TargetLeft != total_left)
                return false;

            var right = box.GetLRight();
            int total_right = Sum(right);
            if (m_TargetRight != total_right)
                return false;

            return true;
        }

        private int Sum(List<ValuableBase> valuables)
        {
            float total = 0;
            for (int i = 0; i < valuables.Count; i++)
            {
                total += valuables[i].Value;
            }
            // Values are summed as floats and truncated once at the end, so 2.5 plus 2.5 counts as
            // 5.
            return (int)total;
        }
    }
}
