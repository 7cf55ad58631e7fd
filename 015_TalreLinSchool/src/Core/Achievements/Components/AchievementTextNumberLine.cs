/*
 * Compares the value pointed at on the scene's number line with the result of an operation
 * formula.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.NbrLineD;
using TalreLin.School.Core.Tools.NbrLineC;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementTextNumberLine : AchievementTextBase
    {
        public override bool Evaluate()
        {
            FormulaType formulatype = GetFormulaType();
            string[] tab = m_Formula.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Non-operation formulas leave the target at 0.
            int value = 0;
            if (formulatype == FormulaType.Operation)
            {
                value = ComputeOperation(tab[1]);
            }

            var nbrLineD = FindObjectOfType<NbrLine>();
            var nbrLineC = FindObjectOfType<NbrLineC>();

            int pointedValue;
            // A NbrLine is preferred when both kinds exist; otherwise NbrLineC is read. Either
            // value is rounded to the nearest integer before the comparison.
            if (nbrLineD != null)
            {
                pointedValue = Mathf.RoundToInt(nbrLineD.Value);
            }
            else
            {
                pointedValue = Mathf.RoundToInt(nbrLineC.Value);
            }

            if (pointedValue != value)
                return false;

            return true;
        }
    }
}
