/*
 * Checks that the active top-level coins match m_LGroupValue one to one by IntValue. Each coin
 * with an enabled BoxCollider must claim an unclaimed slot of equal value, and every slot must end
 * up claimed. A value listed twice needs two coins.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementGroup2 : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField]
        private List<int> m_LGroupValue;

        public bool Evaluate()
        {
            // One flag per slot, kept parallel to m_LGroupValue by index.
            List<bool> listHasGroupValue = new List<bool>();

            for (int i = 0; i < m_LGroupValue.Count; i++)
            {
                listHasGroupValue.Add(false);
            }
            var coins = FindObjectsOfType<ValuableCoins>().ToList();
            coins.RemoveAll(TheCoin => TheCoin.transform.parent != null);

            for (int i = 0; i < coins.Count; i++)
            {
                if (coins[i].GetComponent<BoxCollider>().enabled)
                {
                    bool found = false;

                    for (int j = 0; j < m_LGroupValue.Count; j++)
                    {
                        if (m_LGroupValue[j] == coins[i].IntValue && listHasGroupValue[j] == false)
                        {
                            listHasGroupValue[j] = true;
                            found = true;
                            break;
                        }
                    }

                    // An active coin with no free slot fails immediately, such as a third 10 when
                    // the list holds only two.
                    if (!found)
                    {
                        return false;
                    }
                }
            }

            // Catches slots left unclaimed, for example the list [5, 10] with only a 5 coin
            // present.
            for (int j = 0; j < m_LGroupValue.Count; j++)
            {
                if (listHasGroupValue[j] == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
