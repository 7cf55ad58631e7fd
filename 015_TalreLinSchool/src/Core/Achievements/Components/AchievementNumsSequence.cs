/*
 * Passes when the free-standing Nums in the scene, read from left to right, equal the configured
 * list exactly.
 */
using System.Collections.Generic;
using System.Linq;
using VALROVIA.Achievements;
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementNumsSequence : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField] private List<int> m_LValue = new List<int>();

        public bool Evaluate()
        {
            bool result = false;

            List<Nums> numsList = FindObjectsOfType<Nums>().ToList();

            // Keeps only objects whose unit is "Nums" and that have no parent.
            numsList.RemoveAll(Bx => Bx.GetUnit() != "Nums");
            numsList.RemoveAll(Bx => Bx.transform.parent != null);
            // Sorts by x so that list order means left to right. E.g. a 5 at x 2 and a 3 at x -1
            // read as 3, 5.
            numsList.Sort(Compare);

            // Extra or missing Nums fail. An empty configured list passes only when no Nums
            // remain.
            if (numsList.Count == m_LValue.Count)
            {
                result = true;
                for (int i = 0; i < m_LValue.Count; i++)
                {
                    if (numsList[i].IntValue != m_LValue[i])
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        private int Compare(Nums _b1, Nums _b2)
        {
            return _b1.transform.position.x.CompareTo(_b2.transform.position.x);
        }
    }
}
