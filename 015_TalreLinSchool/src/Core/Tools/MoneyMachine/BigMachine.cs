/*
 * Turns the current value into coins and ejects them. The value is truncated to an int (3.7
 * becomes 3), made into one coin object, then split.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
namespace TalreLin.School.Core.Tools.MoneyMachine
{
    public class BigMachine : MoneyMachineBase
    {
        protected override void Compute_LL()
        {
            float value = m_CurrentValue;
            ValuableCoins coins = CreateCoins_LL((int)(value));
            List<ValuableCoins> lCoinsSplit = coins.Split();
            List<ValuableCoins> lCoins = new List<ValuableCoins>();
            // If the split gave several pieces, the original object is destroyed and the pieces
            // are ejected; otherwise the original is ejected alone.
            if (lCoinsSplit.Count > 1)
            {
                UnityEngine.Object.Destroy(coins.gameObject);
                lCoins.AddRange(lCoinsSplit);
            }
            else
            {
                lCoins.Add(coins);
            }
            List<GameObject> lObj = lCoins.ToGameObject<ValuableCoins>();
            EjectAll(lObj);
        }
    }
}
