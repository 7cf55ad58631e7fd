/*
 * Configures the money sandbox from its config strings. It picks the coin and banknote pipes and
 * the machine's currency from the UI locale, then parses the coin and banknote value lists. The
 * largest value limits the machine's change values. Each pipe is then loaded with item names built
 * from those values, and the machine is told which values it can output. Pipes with no list, or
 * with a pipe setup that reports failure, are hidden.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.MoneyMachine;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.SmallMoney_Sandbox
{

    public class ScSmallMoney : ActivitySandboxController<SmallMoneySandboxConfig>
    {
	    [SerializeField] private MultiPipeBase m_PipePiece = null;
        [SerializeField] private MultiPipeBase m_PipeBillet = null;
        [SerializeField] private SmallMachine m_Machine = null;
        [SerializeField] private MultiPipeBase m_PipePieceEU = null;
        [SerializeField] private MultiPipeBase m_PipeBilletEU = null;
	    [Inject] private VALROVIA.Glocalization.LocaleManager localeManager;

        public ValuableCoins m_EUR;
        public ValuableCoins m_NOK;

        public override void ComputeConfig(SmallMoneySandboxConfig config)
        {
            base.ComputeConfig(config);

            MultiPipeBase pipeCoin = null;
            MultiPipeBase pipeBankNote = null;

            // The two Norwegian UI locales use the NOK pipes and coins, and any other locale uses
            // the EU pipes and EUR.
            if (localeManager.CurrentLocaleUI == "nn-NO"
                    || localeManager.CurrentLocaleUI == "nb-NO")
            {
                m_PipePieceEU.gameObject.SetActive(false);
                m_PipeBilletEU.gameObject.SetActive(false);
                m_PipePiece.gameObject.SetActive(true);
                m_PipeBillet.gameObject.SetActive(true);
                pipeCoin = m_PipePiece;
                pipeBankNote = m_PipeBillet;
                m_Machine.SetMoney(m_NOK);
            }
            else
            {
                m_PipePieceEU.gameObject.SetActive(true);
                m_PipeBilletEU.gameObject.SetActive(true);
                m_PipePiece.gameObject.SetActive(false);
                m_PipeBillet.gameObject.SetActive(false);
                pipeCoin = m_PipePieceEU;
                pipeBankNote = m_PipeBilletEU;
                m_Machine.SetMoney(m_EUR);
            }

            // Pipes' configs
            float FloatParse(string s)
            {
                return float.Parse(s, CultureInfo.InvariantCulture);
            }

            List<float> LBankNotesValue = new List<float>();
            float MaxChange = 0;
            if (config.LBankNotes != null)
            {
                // Empty entries are dropped here, though not in the coin split below. The string
                // must give at least one value, because Max throws on an empty list.
                LBankNotesValue = config.LBankNotes.Split(StringSplitOptions.RemoveEmptyEntries, FloatParse, separators);
                // MaxChange comes from the raw list, before a lone 0 is removed. For example,
                // notes "5;10" and coins "1;2" give MaxChange 10.
                MaxChange = LBankNotesValue.Max();
                // A list that is only "0" means no banknotes. It is emptied, so no banknote items
                // are loaded and the pipe gets an empty list.
                if (LBankNotesValue.Count == 1
                        && LBankNotesValue[0] == 0)
                { // remove case: BankNotes: 0
                    LBankNotesValue.Clear();
                }
            }

            List<float> LCoinsValue = new List<float>();
            if (config.LCoins != null)
            {
                LCoinsValue = config.LCoins.Split(FloatParse, separators);
                MaxChange = Mathf.Max(MaxChange, LCoinsValue.Max());
                if (LCoinsValue.Count == 1
                        && LCoinsValue[0] == 0)
                { // remove case: Coins: 0
                    LCoinsValue.Clear();
                }
            }
            
            var validChanges = m_Machine.GetChange();
            // Keeps only change values no larger than the largest configured note or coin. With
            // MaxChange 10, values 20 and 50 are dropped.
            validChanges.RemoveAll(c => c > MaxChange);
            m_Machine.SetChange(validChanges);
            
            // Configure pipes
            List<string> LCoinsToLoad = new List<string>();
            List<string> LBankNotesToLoad = new List<string>();
            if (config.LCoins != null)
            {
                // Item names use the float's default ToString. For example, 2 gives "Coins_2".
                LCoinsToLoad.AddRange(
                    LCoinsValue.Select(coin => "Coins_" + coin.ToString())
                );
            }
            if(config.LBankNotes != null)
            {
                LBankNotesToLoad.AddRange(
                    LBankNotesValue.Select(bankNote => "BankNotes_" + bankNote.ToString())
                );
            }
            // With PipeGivesOnlyMax, only the last name in each list is kept, which is the maximum
            // when the config lists values in ascending order. Any banknote wipes the coin list.
            // For example, notes 5,10,20 and coins 1,2 load only "BankNotes_20" and no coins.
            if(config.PipeGivesOnlyMax)
            {
                if(LBankNotesToLoad.Count > 0)
                {
                    // Only the max value
                    if (LBankNotesToLoad.Count > 1)
                        LBankNotesToLoad.RemoveRange(0, LBankNotesToLoad.Count - 1);
                    LCoinsToLoad.Clear();
                }
                else if(LCoinsToLoad.Count > 1)
                {
                    // Only the max value
                    LCoinsToLoad.RemoveRange(0, LCoinsToLoad.Count - 1);
                }
            }
            if (config.LCoins != null) {
                // When pipe setup reports failure, the pipe is hidden.
                if (!MultiPipeBase.ConfigureMPipe(pipeCoin, LCoinsToLoad))
                    pipeCoin.gameObject.SetActive(false);
                // Intersecting a list with itself gives its distinct values in first-seen order.
                // For example, 1,2,2 becomes 1,2. The true flag marks these as coin outputs.
                var LValuesIntersect = LCoinsValue.ToList().Intersect(LCoinsValue.ToList());
                m_Machine.SetLOutput(LValuesIntersect.ToList(), true);
            }
            else
            {
                pipeCoin.gameObject.SetActive(false);
            }

            if (config.LBankNotes != null)
            {
                if (!MultiPipeBase.ConfigureMPipe(pipeBankNote, LBankNotesToLoad))
                    pipeBankNote.gameObject.SetActive(false);
                var LValuesIntersect = LBankNotesValue.ToList().Intersect(
                    LBankNotesValue.ToList());
                // The false flag marks these as banknote outputs.
                m_Machine.SetLOutput(LValuesIntersect.ToList(), false);
            }
            else
            {
                pipeBankNote.gameObject.SetActive(false);
            }

            // The maximum is set on both pipes, including any hidden above.
            pipeCoin.SetMaxValue(config.ValueMax);
            pipeBankNote.SetMaxValue(config.ValueMax);
        }
    }
}
