/*
 * Holds the vending sandbox config and a controller that applies it: the machine receives the coin
 * valuable from the bank, and the coin and banknote pipe groups are rebuilt from the config's
 * value lists and capped at ValueMax. PriceMultiplicator and PriceAddition are not read here, so
 * prices stay as they are.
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

namespace TalreLin.School.Activities.VendingMoney_Sandbox
{
    // Config serialized in json and parsed in activity via ComputeConfig 
    public class VendingMoneySandboxConfig : ActivitySandboxConfig
    {
        /// <summary>
        /// Multiplier 1 and addition 0 fall below the thresholds of 2 and 1 that price-adjusting
        /// controllers check, so a fresh config leaves prices unchanged.
        /// </summary>
        public VendingMoneySandboxConfig()
        {
            Eraser = true;
            PriceMultiplicator = 1;
            PriceAddition = 0;
        }
        /// <summary>
        /// Lists of integers split with the controller's separators; null or empty gives no pipes
        /// for that group.
        /// </summary>
        public string LCoins { get; set; }
        public string LBankNotes { get; set; }


        /// <summary>
        /// Has no default, so an unset value reaches SetMaxValue as 0.
        /// </summary>
        public int ValueMax { get; set; }
        public int PriceMultiplicator { get; set; }
        public int PriceAddition { get; set; }


    }



    public class ScVendingMachine : ActivitySandboxController<VendingMoneySandboxConfig>
    {

        [SerializeField] private PipeVlb m_PipeCoins;
        [SerializeField] private MultiPipeBase m_PipePiece;
        [SerializeField] private MultiPipeBase m_PipeBillet;
        [Inject] private ValueableBk m_VlbBK;

        public VendingMachine m_VM;


        public override void ComputeConfig(VendingMoneySandboxConfig config)
        {
            base.ComputeConfig(config);


            ValuableCoins vlb = m_VlbBK.GetVlb("CoinsDragable") as ValuableCoins;
            m_VM.SetMoney(vlb);
            ConfiurePipe(vlb.gameObject, config);

     
            m_PipePiece.SetMaxValue(config.ValueMax);
            m_PipeBillet.SetMaxValue(config.ValueMax);
        }

        void ConfiurePipe(GameObject _VlbPrefab, VendingMoneySandboxConfig _conf)
        {
            List<int> lCoins = new List<int>();
            List<int> lBankNotes = new List<int>();
            if (!string.IsNullOrEmpty(_conf.LCoins))
            {
                lCoins = _conf.LCoins.Split<int>(int.Parse, separators);
            }
            if (!string.IsNullOrEmpty(_conf.LBankNotes))
            {
                lBankNotes = _conf.LBankNotes.Split<int>(int.Parse, separators);
            }


            // Both groups are built from the same m_PipeCoins template, coins into m_PipePiece and
            // banknotes into m_PipeBillet.
            ConfiurePipe_LL(ref m_PipePiece, m_PipeCoins, _VlbPrefab, lCoins);
            ConfiurePipe_LL(ref m_PipeBillet, m_PipeCoins, _VlbPrefab, lBankNotes);
        }

        void ConfiurePipe_LL(ref MultiPipeBase _mPipe, PipeVlb _pipePrefab, GameObject _VlbPrefab, List<int> _lVal)
        {
            _mPipe.gameObject.SetActive(true);
            _mPipe.ClearPipes();

            // A list parsed to 1, 2, 5 gives three clones forced to 1, 2 and 5, added in that
            // order.
            for (int i = 0; i < _lVal.Count; i++)
            {
                var pipe = instantiator.InstantiatePrefabForComponent<PipeVlb>(_pipePrefab);
                pipe.SetForceValue(_lVal[i]);
                pipe.m_OutPutPrefab = _VlbPrefab;
                _mPipe.AddPipe(pipe);
            }

            if (_mPipe.PipeList.Count > 0)
                _mPipe.PipeList[0].gameObject.SetActive(true);
            else
                _mPipe.gameObject.SetActive(false);
        }
    }
}
