/*
 * Turns quiz equations into spoken word lists and results using an equation term parser. A plain
 * integer string passes through as one word or value. Otherwise the string is parsed and
 * simplified, the top group's operator becomes a word such as PLUS between its number terms, and
 * the computed result is rounded to an int. Helpers also map words back to symbols and symbols to
 * operator words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TALRETRA.Math.Equation;
using UnityEngine;

namespace TalreLin.School.Activities.SoundBlitz_Quiz
{
	public class SoundEclair_EquationUtil
	{
		public static List<string> TransformEquationToWords(string EquationToSay)
		{
			List<string> words = new List<string>();
			// Check if it is not a number only
			int result;
			// A bare number such as "42" becomes the single word "42".
			if(Int32.TryParse(EquationToSay, out result))
			{
				words.Add(result.ToString());
				return words;
			}
			
			// Assume equation is composed of 1 operator and 2 numbers
			MthTermeBase term = new MthTermeParser().Execute(EquationToSay);
			// Only group-flattening simplifications run here, so the operands stay as written and
			// are not evaluated.
			List<MthEquation.SimplifyDel> lpDel = new List<MthEquation.SimplifyDel> {
				new MthEquation.SimplifyDel(MthEquationSimplifier.SimplifyGroupInGroup),
				new MthEquation.SimplifyDel(MthEquationSimplifier.SimplifyEmptyGroup)
			};
			MthEquationSimplifier.SimplifyTerm(term, lpDel);

			string op = "";
			// Groups other than add, subtract and multiply leave op empty.
			if(term is MthTermeGpAdd) op = "PLUS";
			if(term is MthTermeGpSub) op = "MINUS";
			if(term is MthTermeGpMult) op = "BY";
			// The top term is cast to a group with no check, so its operands can be read.
			List<MthTermeBase> pList = (term as MthTermeGpBase).LTerm;
			for(int i=0; i < pList.Count; ++i) //expecting pList.count always 2
			{
				// Operands that are not plain numbers add no word. For example, "3+4" gives 3,
				// PLUS, 4.
				if(pList[i] is MthTermeNum)
					words.Add((pList[i] as MthTermeNum).NumValue.ToString() );
				if(i < pList.Count-1)
					words.Add(op);
			}
			return words;
		}

		/// <summary>
		/// Reads the first _nbWordToRead words and turns operator words into symbols. For example,
		/// 3, PLUS, 4, EQUAL, 7 with 3 words gives "3+4".
		/// </summary>
		public static string TransformWordsToEquation(List<string> LWord, int _nbWordToRead)
		{
			StringBuilder str=new StringBuilder();
			for(int i=0; i<_nbWordToRead; i++)
			{
				if(LWord[i] == "EQUAL") { str.Append("="); continue; }
				if(LWord[i] == "PLUS") { str.Append("+"); continue; }
				if(LWord[i] == "MINUS") { str.Append("-"); continue; }
				if(LWord[i] == "BY") { str.Append("*"); continue; }
				
				str.Append(LWord[i]);
			}
			return str.ToString();
		}

        public static int ComputeEquationResult(string EquationToSay)
        {
            // Check if it is not a number only
            if (Int32.TryParse(EquationToSay, out var result))
            {
                return result;
            }

            // Assume equation is composed of 1 operator and 2 numbers
            MthTermeBase mthTermeBase = new MthTermeParser().Execute(EquationToSay);
            // This simplification evaluates the expression, and the result is read as the first
            // term of the resulting group.
            MthEquationSimplifier.SimplifyTerm(mthTermeBase, false);
            MthTermeBase returnTerm = (mthTermeBase as MthTermeGpBase).LTerm[0];
            if (returnTerm is MthTermeNum mthTermeNum)
            {
                // The numeric result is rounded to the nearest int.
                return Mathf.RoundToInt(mthTermeNum.NumValue);
            }
            else
            {
                // A result that is not a number is logged, and 0 is returned.
                Debug.LogError($"Error in calculating result of Equation : {EquationToSay}");
                return 0;
            }
        }

        /// <summary>
        /// Both ":" and "/" map to DIVIDED, and any other text throws ArgumentException.
        /// </summary>
        public static string GetOperatorName(string text)
        {
            switch (text)
            {
                case "+": return "PLUS";
                case "-": return "MINUS";
                case ":": return "DIVIDED";
                case "/": return "DIVIDED";
                case "*": return "BY";
                case "=": return "EQUAL";
            }
            throw new ArgumentException("Unknown operator");
        }
    }
}
