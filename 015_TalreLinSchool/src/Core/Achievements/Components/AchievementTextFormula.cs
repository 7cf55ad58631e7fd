/*
 * Checks scene objects for text-prompted money and quantity achievements. Evaluate totals the
 * values of top-level valuables and compares the total with the half, double or operation result
 * from the formula. When a MoneyMachineBase is present, half, double and MINCOIN targets are
 * instead checked by CheckForMinCoin. That check requires the top-level coins to be exactly the
 * greedy coin breakdown of the target.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TalreLin.School.Core.Tools.MoneyMachine;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementTextFormula : AchievementTextBase
    {
        public override bool Evaluate()
        {
            List<ValuableBase> list = FindObjectsOfType<ValuableBase>().ToList();
            int total = 0;

            // Only objects without a parent transform count, so valuables nested under another
            // object are left out; each value is truncated to int before adding.
            list.RemoveAll(delegate (ValuableBase valuable) { return valuable.transform.parent != null; });

            list.ForEach(delegate (ValuableBase x) {
                total += (int)x.Value;
            });

            FormulaType formulatype = GetFormulaType();
            MoneyMachineBase mm = FindObjectOfType<MoneyMachineBase>();
            string[] tab = m_Formula.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

            if (formulatype == FormulaType.Half)
            {
                // Half uses integer division, so with a money machine HALF of 7 asks for 3.
                if (mm != null)
                    return CheckForMinCoin(int.Parse(tab[1]) / 2);
                else
                    return ComputeHalf(total, tab[1]);
            }
            else if (formulatype == FormulaType.Double)
            {
                if (mm != null)
                    return CheckForMinCoin(int.Parse(tab[1]) * 2);
                else
                    return ComputeDouble(total, tab[1]);
            }
            else if (formulatype == FormulaType.MinCoin)
            {
                return CheckForMinCoin(int.Parse(tab[1]));
            }
            else
            {
                // Operation and invalid formulas compare the summed total with ComputeOperation of
                // the operand.
                if (ComputeOperation(tab[1]) == total)
                    return true;
            }

            return false;
        }

        private bool ComputeHalf(int total, string number)
        {
            if (total == (int.Parse(number) / 2))
                return true;
            return false;
        }

        private bool ComputeDouble(int total, string number)
        {
            if (total == int.Parse(number) * 2)
                return true;
            return false;
        }

        /// <summary>
        /// Greedy breakdown: repeatedly takes the largest coin value not above what is left, until
        /// nothing remains. With coins 2, 1 and 0.5, an input of 3.5 gives 2, 1, 0.5. If no coin
        /// fits, it stops with a partial list, and with no money machine the list is empty.
        /// </summary>
        public List<float> getSmallerCoinNumbers(float _input)
        {
            List<float> m_LValue = new List<float>();
            List<float> listValue = new List<float>();
            MoneyMachineBase mm = FindObjectOfType<MoneyMachineBase>();
            if (mm != null)
                listValue = mm.m_CoinsPrefab.LCoindsValue;

            listValue = listValue.OrderByDescending(x => x).ToList();
            while (_input != 0)
            {
                bool coinFound = false;
                for (int i = 0; i < listValue.Count; i++)
                {
                    if (listValue[i] <= _input)
                    {
                        _input -= listValue[i];
                        m_LValue.Add(listValue[i]);
                        coinFound = true;
                        break;
                    }
                }
                if (!coinFound)
                    break;
            }

            return m_LValue;
        }

        public bool CheckForMinCoin(float _value)
        {
            List<float> m_LValue = getSmallerCoinNumbers(_value);

            List<ValuableCoins> m_LCoins = FindObjectsOfType<ValuableCoins>().ToList();

            m_LCoins.RemoveAll(delegate (ValuableCoins Bx) { return Bx.transform.parent != null; });

            // Each coin in the breakdown must be matched by a distinct top-level coin of the same
            // original value, and no top-level coin may be left over, so only that exact set
            // passes. An empty breakdown passes only when there are no top-level coins.
            for (int i = 0; i < m_LValue.Count; i++)
            {
                ValuableCoins valuableCoins = m_LCoins.Find(delegate (ValuableCoins x) { return x.GetOriginalValue() == m_LValue[i]; });
                if (valuableCoins != null)
                    m_LCoins.Remove(valuableCoins);
                else
                    return false;
            }
            if (m_LCoins.Count == 0)
                return true;
            return false;
        }
    }
}
