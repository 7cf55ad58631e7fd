/*
 * Passes when the three-part number-bond sandbox has every equation filled in and its value list
 * holds the left target, the right target and their sum.
 */
using System;
using VALROVIA.Achievements;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Activities.NumberBond3_Sandbox;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNbrBond3 : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField] private int m_TargetLeft;
        [SerializeField] private int m_TargetRight;

        public bool Evaluate()
        {
            NbrBondsSbx3 nbrBondSbx3 = FindObjectOfType<NbrBondsSbx3>();

            // Incomplete equations fail before any value is read.
            if (!nbrBondSbx3.AllEquationsAreComplete())
            {
                return false;
            }

            List<int> values = nbrBondSbx3.GetLValue();
            if (!values.Contains(m_TargetLeft))
            {
                return false;
            }

            // These checks use Contains only, so with equal targets a single occurrence satisfies
            // both. E.g. targets 4 and 4 need just one 4 and one 8.
            if (!values.Contains(m_TargetRight))
            {
                return false;
            }

            if (!values.Contains(m_TargetLeft + m_TargetRight))
            {
                return false;
            }

            return true;
        }
    }
}
