/*
 * Shared base for text-prompted achievements whose target is encoded in m_Formula as a keyword and
 * an operand separated by underscores, such as HALF_10. GetFormulaType picks the kind from
 * keywords in the formula, and GetSentence fetches the matching localized prompt containing an XXX
 * placeholder. GetTextMessage then fills XXX with the operand. Subclasses override Evaluate and
 * use ComputeOperation to turn an operation operand into the expected integer.
 */
using System.Linq;
using VALROVIA.Achievements;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Core.Achievements.Components
{
    public abstract class AchievementTextBase : AchievementComponent, IAchievementEvaluator, IAchievementTextBased
    {
        /// <summary>
        /// Split on '_' with empty parts dropped; a second part must exist, or the readers of index
        /// 1 throw IndexOutOfRangeException.
        /// </summary>
        public string m_Formula = "";

        protected enum FormulaType
        {
            Invalid,
            Double,
            Half,
            Operation,
            MinCoin
        }

        /// <summary>
        /// The base never passes; each subclass supplies its own check.
        /// </summary>
        public virtual bool Evaluate()
        {
            return false;
        }

        public virtual string GetTextMessage()
        {
            string[] tab = m_Formula.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            FormulaType formulatype = GetFormulaType();
            string finalString = GetSentence(formulatype);

            // Every kind fills XXX with the same operand. For an operation or invalid formula the
            // sentence is just "XXX", so the message is the operand itself, e.g. "3+4".
            if (formulatype == FormulaType.Half)
            {
                return finalString.Replace("XXX", (tab[1]));
            }
            if (formulatype == FormulaType.Double)
            {
                return finalString.Replace("XXX", tab[1]);
            }
            return finalString.Replace("XXX", tab[1]);
        }

        protected string GetSentence(FormulaType f)
        {
            string str = "";
            if (f == FormulaType.Half)
            {
                str = LegacyLocalizationManager.GetWithFallback("Gym.Achievement.WhatIsTheHalf", "What is the half of XXX?");
            }
            else if (f == FormulaType.Double)
            {
                str = LegacyLocalizationManager.GetWithFallback("Gym.Achievement.WhatIsTheDouble", "What is the double of XXX?");
            }
            else if (f == FormulaType.MinCoin)
            {
                str = LegacyLocalizationManager.GetWithFallback("Gym.Achievement.MakeMoney", "Put XXX euros with as few coins as possible");
            }
            else
                str = "XXX";

            return str;
        }

        protected FormulaType GetFormulaType()
        {
            // Keywords are checked in this order, so a formula containing both HALF and DOUBLE is
            // treated as Half.
            if (m_Formula.Contains("HALF"))
                return FormulaType.Half;
            if (m_Formula.Contains("DOUBLE"))
                return FormulaType.Double;
            if (m_Formula.Contains("MINCOIN"))
                return FormulaType.MinCoin;
            if (m_Formula.Contains("WHATIS"))
                return FormulaType.Operation;
            return FormulaType.Invalid;
        }

        /// <summary>
        /// Evaluates strictly left to right with no operator precedence: for "2+3*4" the total goes
        /// 0+2=2, then 2+3=5, then 5*4=20. Division is integer division. A leading or doubled
        /// operator hands int.Parse an empty string, which throws.
        /// </summary>
        protected int ComputeOperation(string operation)
        {
            // parse and calculate operation with checked values
            string tmp = "";
            char lastoperator = '+';
            int optotal = 0; //Opetation total

            foreach (char c in operation)
            {
                if (c == '+' || c == '-' || c == '*' || c == '/')
                {
                    optotal = ComputeNewTotal(optotal, lastoperator, tmp);
                    lastoperator = c;
                    tmp = "";
                }
                else
                {
                    tmp += c;
                }
            }
            optotal = ComputeNewTotal(optotal, lastoperator, tmp);
            return optotal;
        }

        private int ComputeNewTotal(int optotal, char lastoperator, string tmp)
        {
            if (lastoperator == '+')
                return optotal + int.Parse(tmp);
            else if (lastoperator == '-')
                return optotal - int.Parse(tmp);
            else if (lastoperator == '*')
                return optotal * int.Parse(tmp);
            else if (lastoperator == '/')
                return optotal / int.Parse(tmp);
            // Not reached from ComputeOperation, which only passes the four operators.
            return 0;
        }
    }
}
