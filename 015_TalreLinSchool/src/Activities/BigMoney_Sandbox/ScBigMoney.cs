/*
 * Sets up a money sandbox for the current UI locale. Norwegian locales show one pair of coin and
 * banknote pipes and load NOK money into the machine; any other locale shows the other pair and
 * loads EUR. The config's coin and banknote lists become names such as Coins_2 and BankNotes_50,
 * which configure the selected pipes, and a pipe whose configuration fails is hidden. Both
 * selected pipes then get the config's maximum value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TalreLin.School.Core.Activities.Sandbox;
using Zenject;
using VALROVIA;

using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.MoneyMachine;


namespace TalreLin.School.Activities.BigMoney_Sandbox
{
    public class ScBigMoney : TalreLin.School.Core.Activities.Sandbox.ActivitySandboxController<BigMoneySandboxConfig>
    {
        [SerializeField]
        MultiPipeBase m_PipePiece;
        [SerializeField]
        MultiPipeBase m_PipeBillet;

        [SerializeField]
        MultiPipeBase m_PipePieceEU;
        [SerializeField]
        MultiPipeBase m_PipeBilletEU;

        [Inject]
        VALROVIA.Glocalization.LocaleManager m_LocaleMgr;


        public BigMachine m_BM;
        public ValuableCoins m_EUR;
        public ValuableCoins m_NOK;
        public override void ComputeConfig(BigMoneySandboxConfig config)
        {
            base.ComputeConfig(config);
            MultiPipeBase vlbPipePiece=null;
            MultiPipeBase vlbPipeBanknote = null;

            var loc =(string)m_LocaleMgr.CurrentLocaleUI;
            // Only these two Norwegian codes select the NOK pipes; any other locale, such as
            // en-GB, falls through to EUR.
            if (loc== "nn-NO" || loc == "nb-NO")
            {
                m_PipePieceEU.gameObject.SetActive(false);
                m_PipeBilletEU.gameObject.SetActive(false);

                m_PipePiece.gameObject.SetActive(true);
                m_PipeBillet.gameObject.SetActive(true);

                vlbPipePiece = m_PipePiece;
                vlbPipeBanknote = m_PipeBillet;

                m_BM.SetMoney(m_NOK);
            }
            else
            {
                m_PipePieceEU.gameObject.SetActive(true);
                m_PipeBilletEU.gameObject.SetActive(true);

                m_PipePiece.gameObject.SetActive(false);
                m_PipeBillet.gameObject.SetActive(false);

                vlbPipePiece = m_PipePieceEU;
                vlbPipeBanknote = m_PipeBilletEU;

                m_BM.SetMoney(m_EUR);
            }


            // One list is reused for coins and then banknotes.
            List < string > lCbValue = new List<string>();

            // A null list skips configuration, so the pipe keeps its own setup; values 1 and 2
            // would produce Coins_1 and Coins_2.
            if (config.LCoins != null)
            {
                List<int> lCoins = AppUtils.Split<int>(config.LCoins, System.Int32.Parse, separators);

                for (int i = 0; i < lCoins.Count; i++)
                {
                    lCbValue.Add("Coins_" + lCoins[i].ToString());
                }
                if (!MultiPipeBase.ConfigureMPipe(vlbPipePiece, lCbValue))
                { vlbPipePiece.gameObject.SetActive(false); }
            }

            
            if (config.LBankNotes != null)
            {
                // Clearing is needed because the list still holds the coin names.
                lCbValue.Clear();
                List<int> lBills = AppUtils.Split<int>(config.LBankNotes, System.Int32.Parse, separators);
                for (int i = 0; i < lBills.Count; i++)
                {
                    lCbValue.Add("BankNotes_" + lBills[i].ToString());
                }
                if(!MultiPipeBase.ConfigureMPipe(vlbPipeBanknote, lCbValue))
                { vlbPipeBanknote.gameObject.SetActive(false); }
            }
            // Applied even to a pipe that was just hidden by a failed configuration.
            vlbPipePiece.SetMaxValue(config.ValueMax);
            vlbPipeBanknote.SetMaxValue(config.ValueMax);



        }
    }
}
