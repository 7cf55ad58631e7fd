/*
 * Succeeds when the NumBoxes whose BoxType is "dbl", read left to right by x position, carry
 * exactly the IntValues in m_LValue, in the same order and number.
 */
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Achievements;
using TalreLin.School.Core.Tools.NumBox;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Components
{

    public class AchievementDblBoxSequence : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField]
        private List<int> m_LValue = new List<int>();

        public bool Evaluate()
        {
            bool itsAMatch = false;
            var listOfDblBoxes = FindObjectsOfType<NumBox>().ToList();
            listOfDblBoxes.RemoveAll(Bx => Bx.BoxType != "dbl");
            listOfDblBoxes.Sort(Compare);
            // Unequal counts fail. With no dbl boxes and an empty list, the loop never runs and
            // the result is true.
            if (listOfDblBoxes.Count == m_LValue.Count)
            {
                itsAMatch = true;
                foreach (var (Bx, index) in listOfDblBoxes.Select((Bx, index) => (Bx, index)))
                {
                    if (Bx.IntValue != m_LValue[index])
                    {
                        itsAMatch = false;
                        break;
                    }
                }
            }
            return itsAMatch;
        }

        /// <summary>
        /// Sorts by ascending x, so index 0 of the sorted list is the leftmost box and is compared
        /// with m_LValue[0].
        /// </summary>
        private int Compare(NumBox numbox1, NumBox numbox2)
        {
            return numbox1.transform.position.x.CompareTo(numbox2.transform.position.x);
        }
    }
}
