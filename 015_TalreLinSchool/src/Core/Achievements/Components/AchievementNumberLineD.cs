/*
 * Passes when the active boxes on the number line add up to the first target plus the signed step.
 */
using System.Collections.Generic;
using VALROVIA.Achievements;
using TalreLin.School.Core.Tools.NbrLineD;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNumberLineD : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField] private int m_Target1;
        [SerializeField] private int m_AddOrRemove;

        public bool Evaluate()
        {
            List<Box10NbrLine> boxes = FindObjectOfType<NbrLine>().m_LBox;
            int finalResult = ComputeAnswer(boxes);

            // m_AddOrRemove is signed, e.g. target 7 with -3 expects a total of 4.
            if (m_Target1 + m_AddOrRemove != finalResult)
                return false;

            return true;
        }

        private int ComputeAnswer(List<Box10NbrLine> LBox)
        {
            int result = 0;
            for (int i = 0; i < LBox.Count; i++)
            {
                // Inactive boxes, including those under inactive parents, are left out of the sum.
                if (LBox[i].gameObject.activeInHierarchy)
                    result += LBox[i].m_Value;
            }

            return result;
        }
    }
}
