/*
 * Checks that the active top-level coins spell m_Value as place values: 352 needs exactly one coin
 * of 2, one of 50 and one of 300. Coins whose BoxCollider is disabled are ignored.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Linq;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementGroup : AchievementComponent, IAchievementEvaluator
    {
        [SerializeField]
        private int m_Value = 0;

        public bool Evaluate()
        {
            // Digits above the hundreds are dropped, so 1352 is checked as 352.
            int valueU = m_Value % 10;                       //Units
            int valueD = (m_Value / 10) % 10 * 10;           //Dizaines
            int valueC = (m_Value / 100) % 10 * 100;         //Centaines

            // A zero digit needs no coin, so its flag starts true; 305 needs only a 5 and a 300.
            bool hasU = valueU == 0;
            bool hasD = valueD == 0;
            bool hasC = valueC == 0;
            
            var coins = FindObjectsOfType<ValuableCoins>().ToList();
            coins.RemoveAll(TheCoin => TheCoin.transform.parent != null);

            for (int i = 0; i < coins.Count; i++)
            {
                if (coins[i].GetComponent<BoxCollider>().enabled)
                {
                    if (!hasU && coins[i].Value == valueU)
                    {
                        hasU = true;
                    }
                    else if (!hasD && coins[i].Value == valueD)
                    {
                        hasD = true;
                    }
                    else if (!hasC && coins[i].Value == valueC)
                    {
                        hasC = true;
                    }
                    else
                    {
                        // A coin that matches no still-missing part, including a second coin of
                        // the same value, fails at once.
                        return false;
                    }

                    Debug.Log("Val = " + coins[i].Value);
                }
            }

            return hasU & hasD & hasC;
        }
    }
}
