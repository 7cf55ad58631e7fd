/*
 * Checks the sign sandbox in three steps: the chosen comparison sign must match, the two sides
 * must not hold the same values, and each configured entry must be found on its side. Entries are
 * strings of the form name_value and are parsed on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Achievements;
using TalreLin.School.Activities.Sign_Sandbox;
using TalreLin.School.Core.Tools.SignGLE;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementSbxSign_LeftRightChecker : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField]
        private GLESignTypes requestSign;

        [FormerlySerializedAs("m_LLeft")]
        [SerializeField] private List<string> objectsOnTheLeft = new List<string>();

        [FormerlySerializedAs("m_LRight")]
        [SerializeField] private List<string> objectsOnTheRight = new List<string>();

        public bool Evaluate()
        {
            SandBoxGLE sandBoxGLE = FindObjectOfType<SandBoxGLE>();

            GLESignTypes currentSign = sandBoxGLE.m_GLESign.CurrentSign;
            // A wrong sign fails before either side is read.
            if (requestSign != currentSign)
            {
                return false;
            }

            // Copies the sandbox's lists, so the checks below work on snapshots.
            List<ValuableBase> toTheLeft = new List<ValuableBase>(sandBoxGLE.GetLeftValues());
            List<ValuableBase> toTheRight = new List<ValuableBase>(sandBoxGLE.GetRightValues());

            // Equal counts where every left value has a right value with the same IntValue count
            // as identical sides, and the check fails. Matching ignores multiplicity, so left 2, 2
            // against right 2, 3 also fails here.
            if (toTheLeft.Count == toTheRight.Count)
            {
                bool isSameTooTheRight = true;
                foreach (ValuableBase valuable in toTheLeft)
                {
                    if (toTheRight.FirstOrDefault(n2 => n2.IntValue == valuable.IntValue) == null)
                    {
                        isSameTooTheRight = false;
                    }
                }

                if (isSameTooTheRight)
                {
                    return false;
                }
            }

            foreach (string s in objectsOnTheLeft)
            {
                // E.g. "Coins_2.5" splits into the name "Coins" and the value 2.5. Only the first
                // two parts are read.
                string[] array = s.Split('_');
                // The invariant culture makes '.' the decimal point whatever the device locale.
                if (!FindElement(toTheLeft, array[0], float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture)))
                {
                    return false;
                }
            }

            foreach (string s in objectsOnTheRight)
            {
                string[] array = s.Split('_');
                if (!FindElement(toTheRight, array[0], float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture)))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool FindElement(IEnumerable<ValuableBase> valuables, string name, float value)
        {
            bool find = false;
            // Names containing "chiffres" or "coins", in any case, are interchangeable: a valuable
            // whose name contains either word matches. Any other name must match exactly, and the
            // value must be equal in both cases.
            if (name.ToLower().Contains("chiffres") || name.ToLower().Contains("coins"))
            {
                if (valuables.FirstOrDefault(
                        x => x.Value == value && (x.GetName().ToLower().Contains("chiffres") ||
                                                  x.GetName().ToLower().Contains("coins"))) != null)
                {
                    find = true;
                }
            }
            else if (valuables.FirstOrDefault(x => x.Value == value && x.GetName() == name) != null)
            {
                find = true;
            }

            return find;
        }
    }
}
