/*
 * Checks the number shown on the scene's counting tool against the result of an operation formula,
 * and speaks the formula aloud as a word sentence.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Achievements;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Tools.Centinette;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementTextCentrinette : AchievementTextBase, IAchievementAudioPlayer
    {
        public override bool Evaluate()
        {
            FormulaType formulatype = GetFormulaType();
            string[] tab = m_Formula.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            int value = 0;
            // Only operation formulas set a target; any other kind expects 0.
            if (formulatype == FormulaType.Operation)
            {
                value = ComputeOperation(tab[1]);
            }

            CompteurMultiBox multiBox = FindObjectOfType<CompteurMultiBox>();
            // A CompteurMultiBox showing the right value passes at once. If it is missing or shows
            // another value, the NumBox100 value decides.
            if (multiBox && multiBox.GetValue() == value)
            {
                return true;
            }

            var nbrBox = FindObjectOfType<NumBox100>();

            if (nbrBox.Value != value)
                return false;

            return true;
        }

        private NbrSoundMgr numberSound = new NbrSoundMgr();
        /// <summary>
        /// Static, so the guard in Play is shared by every instance of this class.
        /// </summary>
        private static int numberSoundLastSentenceId = -1;

        public void Play()
        {
            List<string> tab = new List<string>();
            string[] formulaTab = m_Formula.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Builds the sentence as first operand, operator word, second operand, so "12+5"
            // becomes 12, PLUS, 5. Only the first two operands are spoken, and each operator kind
            // present adds its word once, in the fixed order PLUS, MINUS, BY, DIVIDED.
            if (formulaTab[1].Contains("+") || formulaTab[1].Contains("-") || formulaTab[1].Contains("*") || formulaTab[1].Contains("/"))
            {
                string[] tmpStr = formulaTab[1].Split(new char[] { '+', '-', '*', '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                tab.Add(tmpStr[0]);

                if (formulaTab[1].Contains("+"))
                    tab.Add("PLUS");
                if (formulaTab[1].Contains("-"))
                    tab.Add("MINUS");
                if (formulaTab[1].Contains("*"))
                    tab.Add("BY");
                if (formulaTab[1].Contains("/"))
                    tab.Add("DIVIDED");

                tab.Add(tmpStr[1]);
            }
            else
            {
                tab.Add(formulaTab[1]);
            }

            // The word list is built first, but nothing plays while the previous sentence is still
            // running.
            if (NbrSoundMgr.IsStillPlayingSentence(numberSoundLastSentenceId))
            {
                return;
            }
            numberSoundLastSentenceId = NbrSoundMgr.PlayNumberSentence(tab, NbrSoundMgr.Option.BASE);
        }
    }
}
