/*
 * Succeeds only when the top-level coins in the scene match m_LValue exactly by original value.
 * Each listed value uses up one distinct coin, a value with no coin left fails at once, and any
 * coin left over fails at the end. An empty list passes only when there are no top-level coins.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementCoinCounter : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField]
        private List<int> m_LValue = new();

        public bool Evaluate()
        {
            List<ValuableCoins> Lt_Coins = FindObjectsOfType<ValuableCoins>().ToList();
            Lt_Coins.RemoveAll(Bx => Bx.transform.parent != null);

            for (int i = 0; i < m_LValue.Count; i++)
            {
                var coin = Lt_Coins.Find(x => x.GetOriginalValue() == m_LValue[i]);
                if (coin != null)
                {
                    Lt_Coins.Remove(coin);
                }
                else
                {
                    return false;
                }
            }

            if (Lt_Coins.Count == 0)
            {
                return true;
            }

            return false;
        }
    }
}
