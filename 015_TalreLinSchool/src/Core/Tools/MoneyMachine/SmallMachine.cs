using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using VALROVIA.Core;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.MoneyMachine
{
    /// <summary>
    /// Coin machine whose payout size is chosen through an OutputSwitch.
    /// </summary>
    public class SmallMachine : MoneyMachineBase
    {
        [SerializeField] private OutputSwitch m_OS;

        #region Compute

        protected override void Compute_LL()
        {
            base.Compute_LL();
        }

        public void SetChange(List<float> _lint)
        {
            m_OS.SetChanges(_lint);
        }

        public List<float> GetChange()
        {
            return m_OS.LChanges;
        }

        public override void SetMoney(ValuableCoins _vCn)
        {
            base.SetMoney(_vCn);

            m_OS.SetMoney(_vCn);
        }

        /// <summary>
        /// _clear empties the sizes and puts the index back on the first; _clear false appends
        /// to the existing sizes without resetting the index.
        /// </summary>
        public void SetLOutput(List<float> _lv, bool _clear = true)
        {
            if (_clear)
                m_OS.SetChanges(new List<float>());
            m_OS.m_LOutput.AddRange(_lv);
            m_OS.Compute();
        }
        #endregion Compute
    }
}
