/*
 * Applies a vending sandbox config to a VendingMachine2 with two price outputs: each assigned
 * output gets the same multiplier and addition, the machine receives the coin valuable, and the
 * coin and banknote pipe groups are rebuilt from the config's value lists and capped at ValueMax.
 */
using UnityEngine;
using TalreLin.School.Core.Activities.Sandbox;
using System.Collections.Generic;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.Pipes;
using Zenject;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Tools.MoneyMachine;
using TalreLin.School.Activities.VendingMoney_Sandbox;

namespace TalreLin.School.Activities.VendingMoney2_Sandbox
{
    public class ScVendingMachine3 : ActivitySandboxController<VendingMoneySandboxConfig>
    {

        [SerializeField] private MultiPipeBase m_PipePiece;
        [SerializeField] private MultiPipeBase m_PipeBillet;


        [SerializeField] private PipeVlb m_PipeCoins;

        [Inject] private ValueableBk m_VlbBK;

        public VendingMachine2 m_VM;
        public VendingOutput2 m_VendingOutput;
        public VendingOutput2 m_VendingOutput2;

        public override void ComputeConfig(VendingMoneySandboxConfig config)
        {
            base.ComputeConfig(config);

            if (m_VendingOutput != null)
            {
                if (config.PriceMultiplicator >= 2)
                    m_VendingOutput.MultiplyPrices(config.PriceMultiplicator);
            }

            if (m_VendingOutput != null)
            {
                if (config.PriceAddition >= 1)
                    m_VendingOutput.AddToPrices(config.PriceAddition);
            }

            // The second output uses the same thresholds as the first, a multiplier of 2 or more
            // and an addition of 1 or more, and either output may be left unassigned.
            if (m_VendingOutput2 != null)
            {
                if (config.PriceMultiplicator >= 2)
                    m_VendingOutput2.MultiplyPrices(config.PriceMultiplicator);
            }

            if (m_VendingOutput2 != null)
            {
                if (config.PriceAddition >= 1)
                    m_VendingOutput2.AddToPrices(config.PriceAddition);
            }

            // The lookup result must be ValuableCoins; its GameObject becomes the output prefab of
            // every pipe built below.
            ValuableCoins vlb = m_VlbBK.GetVlb("CoinsDragable") as ValuableCoins;
            m_VM.SetMoney(vlb);
            ConfiurePipe(vlb.gameObject, config);


            m_PipePiece.SetMaxValue(config.ValueMax);
            m_PipeBillet.SetMaxValue(config.ValueMax);
        }

        void ConfiurePipe(GameObject _VlbPrefab, VendingMoneySandboxConfig _conf)
        {
            // Lists start empty, so a missing entry in the config yields no pipes rather than a
            // null list.
            List<int> lCoins = new List<int>();
            List<int> lBankNotes = new List<int>();
            if (!string.IsNullOrEmpty(_conf.LCoins))
            {
                // Each entry between the inherited separators goes through int.Parse, keeping the
                // list's order.
                lCoins = _conf.LCoins.Split<int>(int.Parse, separators);
            }
            if (!string.IsNullOrEmpty(_conf.LBankNotes))
            {
                lBankNotes = _conf.LBankNotes.Split<int>(int.Parse, separators);
            }

            ConfiurePipe_LL(ref m_PipePiece, m_PipeCoins, _VlbPrefab, lCoins);
            ConfiurePipe_LL(ref m_PipeBillet, m_PipeCoins, _VlbPrefab, lBankNotes);
        }

        /// <summary>
        /// Rebuilds one pipe group: the group is activated and emptied, then one clone of the
        /// template per value is added in list order, forced to that value and set to emit the coin
        /// prefab.
        /// </summary>
        void ConfiurePipe_LL(ref MultiPipeBase _mPipe, PipeVlb _pipePrefab, GameObject _VlbPrefab, List<int> _lVal)
        {
            _mPipe.gameObject.SetActive(true);
            _mPipe.ClearPipes();

            for (int i = 0; i < _lVal.Count; i++)
            {
                var pipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(_pipePrefab);
                pipe.SetForceValue(_lVal[i]);
                pipe.m_OutPutPrefab = _VlbPrefab;
                _mPipe.AddPipe(pipe);
            }

            // An empty value list deactivates the whole group, which ComputeConfig still caps with
            // SetMaxValue afterward.
            if (_mPipe.PipeList.Count > 0)
                _mPipe.PipeList[0].gameObject.SetActive(true);
            else
                _mPipe.gameObject.SetActive(false);
        }
    }
}
