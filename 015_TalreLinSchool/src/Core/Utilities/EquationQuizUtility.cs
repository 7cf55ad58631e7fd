/*
 * Bridges quiz strings and the TALRETRA math library: it solves equations for x, formats equations
 * for display one digit run at a time, and decodes a product, quotient or repeated sum into two
 * numbers written through ref parameters. Strings without an x are either read as plain terms and
 * decoded by the shape of the term tree or, when forced, given "=x" and solved.
 * GetSushiFromEquations applies similar shape rules to build one Sushi per '|'-separated piece and
 * throws on shapes it cannot map. It also builds candidate answer lists of random ints that always
 * contain a required value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TALRETRA.Math.Equation;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using Humanizer;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Utilities
{
    public class EquationQuizUtility
    {
        private const string unknownVariableLiteral = "…";

        public static string UnknownVariableLiteral => unknownVariableLiteral;

        /// <summary>
        /// An expression with no x, such as "3*4", becomes "3*4=x" so the solver returns its value;
        /// result starts at 0 and is written by IsFullNumeric through ref.
        /// </summary>
        public static float SolveEquation(string _equation)
        {
            float result = 0;
            string newEquation = _equation;
            if (!newEquation.Contains("x"))
                newEquation += "=x";
            MthEquation thisEqu = MthEquation.Parse(newEquation);
            MthEquationSolver solver = new MthEquationSolver(thisEqu, "x");

            MthTermeBase sol = solver.Solve(new KeyValuePair<string, string>[0]);
            MthTermesUtils.IsFullNumeric(sol, ref result);

            return result;
        }

        /// <summary>
        /// Rebuilds the equation with its spaces removed, passing each run of digits through
        /// Humanize in the requested display type and padding every other character with one space
        /// on each side. For "12+3" the output is Humanize(12), " + ", Humanize(3); "1.5" becomes
        /// two numbers around a spaced "." because the point is not a digit.
        /// </summary>
        public static string DisplayEquation(string _eqt, Humanizer.DisplayTypeEnum _displaytype)
        {
            string newString = "";
            string equation = _eqt.Replace(" ", "");
            string splittedNumber = "";
            int number = 0;
            for (var elmt = 0; elmt < equation.Length; ++elmt)
            {
                char char_elmt = equation[elmt];
                if (char_elmt >= '0' && char_elmt <= '9')
                {
                    splittedNumber += char_elmt;
                }
                else
                {
                    // An empty run, before a leading symbol or between two symbols, fails to parse
                    // and adds nothing; a run too long for Int32 is dropped in the same way.
                    if (Int32.TryParse(splittedNumber, out number))
                    {
                        newString += number.Humanize(_displaytype);
                    }
                    newString += " " + char_elmt + " ";
                    splittedNumber = "";
                }
            }
            // Flushes a number that ends the string, since no symbol follows to trigger it.
            if (!string.IsNullOrEmpty(splittedNumber))
            {
                if (Int32.TryParse(splittedNumber, out number))
                {
                    newString += number.Humanize(_displaytype);
                }
            }
            // One pass only: the two spaces between adjoining symbols, as in "+(", become one.
            newString = newString.Replace("  ", " ");

            return newString;
        }

        /// <summary>
        /// Fills firstParam and secondParam from a multiplication. Without x and not forced, the
        /// string is parsed as a term and decoded by its tree shape; otherwise it is parsed as an
        /// equation, with "=x" added when missing, and decoded through the solver. In the term
        /// branch, shapes that are not decoded leave both ref values as the caller passed them.
        /// </summary>
        public static void DecodeStringMultiplication(string _Equation, bool forceEquation, ref float firstParam, ref float secondParam)
        {
            string newEquation = _Equation;
            if (!_Equation.Contains("x") && !forceEquation)
            {
                MthTermeBase thisTerm = new MthTermeParser().Execute(newEquation);
                DecodeMultiplication(thisTerm, ref firstParam, ref secondParam);
            }
            else
            {
                if (!_Equation.Contains("x"))
                    newEquation += "=x";
                MthEquation thisEqu = MthEquation.Parse(newEquation);
                DecodeEquationMultiplication(thisEqu, ref firstParam, ref secondParam);
            }
        }

        /// <summary>
        /// Division counterpart of DecodeStringMultiplication with the same branching, ending in
        /// DecodeDivision or DecodeEquationDivision.
        /// </summary>
        public static void DecodeStringDivision(string _Equation, bool forceEquation, ref float firstParam, ref float secondParam)
        {
            string newEquation = _Equation;
            if (!_Equation.Contains("x") && !forceEquation)
            {
                MthTermeBase thisTerm = new MthTermeParser().Execute(newEquation);
                DecodeDivision(thisTerm, ref firstParam, ref secondParam);
            }
            else
            {
                if (!_Equation.Contains("x"))
                    newEquation += "=x";
                MthEquation thisEqu = MthEquation.Parse(newEquation);
                DecodeEquationDivision(thisEqu, ref firstParam, ref secondParam);
            }
        }

        /// <summary>
        /// Reads the coefficient beside x and the solved value of x. secondParam defaults to 1 and
        /// becomes the single numeric sibling of x when x is the only gathered term and sits
        /// directly in a product; firstParam receives the solution. For "3*x=12" the sibling 3
        /// gives secondParam 3, and x solved as 4 goes to firstParam.
        /// </summary>
        public static void DecodeEquationMultiplication(MthEquation equation, ref float firstParam, ref float secondParam)
        {
            MthEquationSolver solver = new MthEquationSolver(equation, "x");
            bool withMultiplication = false;
            List<MthTermeBase> terms = new List<MthTermeBase>();
            MthTermesUtils.GetTermes(true, ref terms, equation.LeftMember, "x");
            MthTermesUtils.GetTermes(true, ref terms, equation.RightMember, "x");
            secondParam = 1;
            // When GetTermes returns anything other than exactly one term, secondParam stays 1.
            if (terms.Count == 1)
            {
                MthTermeBase term = terms[0];
                if (term.Parent != null && term.Parent is MthTermeGpMult)
                    withMultiplication = true;
                if (withMultiplication)
                {
                    List<MthTermeBase> brothers = term.Parent.GetBrother(term);
                    // A product of x with more than one other factor, or with a non-numeric one,
                    // keeps secondParam at 1.
                    if (brothers.Count == 1 && brothers[0] is MthTermeNum)
                        secondParam = ((MthTermeNum)brothers[0]).NumValue;
                }
            }
            MthTermeBase sol = solver.Solve();
            MthTermesUtils.IsFullNumeric(sol, ref firstParam);
        }

        /// <summary>
        /// Same as DecodeEquationMultiplication but looks for x inside a fraction: for "x/4=3" the
        /// number 4 becomes secondParam, and x solved as 12 becomes firstParam.
        /// </summary>
        public static void DecodeEquationDivision(MthEquation equation, ref float firstParam, ref float secondParam)
        {
            MthEquationSolver solver = new MthEquationSolver(equation, "x");
            bool withDivision = false;
            List<MthTermeBase> terms = new List<MthTermeBase>();
            MthTermesUtils.GetTermes(true, ref terms, equation.LeftMember, "x");
            MthTermesUtils.GetTermes(true, ref terms, equation.RightMember, "x");
            secondParam = 1;
            if (terms.Count == 1)
            {
                MthTermeBase term = terms[0];
                if (term.Parent != null && term.Parent is MthTermeGpDiv)
                    withDivision = true;
                if (withDivision)
                {
                    // MthTermeGpDiv.GetBrother keeps to x's own side, so the fraction's children
                    // are read directly to reach the number across the bar.
                    List<MthTermeBase> brothers = term.Parent.LTerm.Where(t => t != term).ToList();
                    if (brothers.Count == 1 && brothers[0] is MthTermeNum)
                        secondParam = ((MthTermeNum)brothers[0]).NumValue;
                }
            }
            MthTermeBase sol = solver.Solve();
            MthTermesUtils.IsFullNumeric(sol, ref firstParam);
        }

        /// <summary>
        /// Dispatches on the runtime type; each cast gives the argument a static type that selects
        /// the matching overload below instead of recursing into this one. Types other than number,
        /// sum and product leave both ref values untouched.
        /// </summary>
        public static void DecodeMultiplication(MthTermeBase _term, ref float firstParam, ref float secondParam)
        {
            if (_term is MthTermeNum)
            {
                DecodeMultiplication(_term as MthTermeNum, ref firstParam, ref secondParam);
            }
            else if (_term is MthTermeGpAdd)
            {
                DecodeMultiplication(_term as MthTermeGpAdd, ref firstParam, ref secondParam);
            }
            else if (_term is MthTermeGpMult)
            {
                DecodeMultiplication(_term as MthTermeGpMult, ref firstParam, ref secondParam);
            }
        }

        /// <summary>
        /// Division counterpart of the dispatcher above; its third shape is a quotient group.
        /// </summary>
        public static void DecodeDivision(MthTermeBase _term, ref float firstParam, ref float secondParam)
        {
            if (_term is MthTermeNum)
            {
                DecodeDivision(_term as MthTermeNum, ref firstParam, ref secondParam);
            }
            else if (_term is MthTermeGpAdd)
            {
                DecodeDivision(_term as MthTermeGpAdd, ref firstParam, ref secondParam);
            }
            else if (_term is MthTermeGpDiv)
            {
                DecodeDivision(_term as MthTermeGpDiv, ref firstParam, ref secondParam);
            }
        }

        /// <summary>
        /// A lone nonzero number n decodes as n times 1; zero leaves the ref values untouched.
        /// </summary>
        public static void DecodeMultiplication(MthTermeNum mthTermeNum, ref float firstParam, ref float secondParam)
        {
            if (mthTermeNum.NumValue != 0)
            {
                firstParam = mthTermeNum.NumValue;
                secondParam = 1;
            }
        }

        /// <summary>
        /// Same rule for division: n over 1, with zero ignored.
        /// </summary>
        public static void DecodeDivision(MthTermeNum mthTermeNum, ref float firstParam, ref float secondParam)
        {
            if (mthTermeNum.NumValue != 0)
            {
                firstParam = mthTermeNum.NumValue;
                secondParam = 1;
            }
        }

        /// <summary>
        /// If any child is not a plain number, SimplifyTerm is applied to the sum itself and its
        /// children are re-read; the sum is decoded only if it collapsed to one nonzero number,
        /// giving (n, 1). An all-number sum is read as repeated addition, the first child's value
        /// and the child count: "3+3+3" gives (3, 3). Only the first value is read, so "3+5" gives
        /// (3, 2).
        /// </summary>
        public static void DecodeMultiplication(MthTermeGpAdd mthTermeGpAdd, ref float firstParam, ref float secondParam)
        {
            if (!mthTermeGpAdd.LTerm.All(term => term is MthTermeNum))
            {
                MthEquationSimplifier.SimplifyTerm(mthTermeGpAdd);
                if (mthTermeGpAdd.LTerm.Count == 1 && mthTermeGpAdd.LTerm[0] is MthTermeNum)
                {
                    MthTermeNum num = mthTermeGpAdd.LTerm[0] as MthTermeNum;
                    if (num.NumValue != 0)
                    {
                        firstParam = num.NumValue;
                        secondParam = 1;
                    }
                }
            }
            else
            {
                // Printing and then parsing with the invariant culture keeps a decimal point
                // readable on any device locale.
                if (TryParse(mthTermeGpAdd.LTerm[0].Print(), out var firstParamValue) && firstParamValue != 0)
                {
                    firstParam = firstParamValue;
                    secondParam = mthTermeGpAdd.LTerm.Count;
                }
            }
        }

        /// <summary>
        /// Mirrors the sum decoding in DecodeMultiplication, so a sum gives the same pair whichever
        /// decoder the caller uses.
        /// </summary>
        public static void DecodeDivision(MthTermeGpAdd mthTermeGpAdd, ref float firstParam, ref float secondParam)
        {
            if (!mthTermeGpAdd.LTerm.All(term => term is MthTermeNum))
            {
                MthEquationSimplifier.SimplifyTerm(mthTermeGpAdd);
                if (mthTermeGpAdd.LTerm.Count == 1 && mthTermeGpAdd.LTerm[0] is MthTermeNum)
                {
                    MthTermeNum num = mthTermeGpAdd.LTerm[0] as MthTermeNum;
                    if (num.NumValue != 0)
                    {
                        firstParam = num.NumValue;
                        secondParam = 1;
                    }
                }
            }
            else
            {
                if (TryParse(mthTermeGpAdd.LTerm[0].Print(), out var firstParamValue) && firstParamValue != 0)
                {
                    firstParam = firstParamValue;
                    secondParam = mthTermeGpAdd.LTerm.Count;
                }
            }
        }

        /// <summary>
        /// A product that contains non-numbers is evaluated as a whole into firstParam, with
        /// secondParam 1. An all-number product is decoded only when it has exactly two nonzero
        /// factors, so "4*6" gives (4, 6), while "2*3*4" or "0*5" leave the ref values as they were
        /// passed in.
        /// </summary>
        public static void DecodeMultiplication(MthTermeGpMult mthTermeGpMult, ref float firstParam, ref float secondParam)
        {
            if (!mthTermeGpMult.LTerm.All(term => term is MthTermeNum))
            {
                float res = 0;
                MthTermesUtils.IsFullNumeric(mthTermeGpMult, ref res);
                firstParam = res;
                secondParam = 1;
            }
            else
            {
                if (mthTermeGpMult.LTerm.Count == 2 &&
                    TryParse(mthTermeGpMult.LTerm[0].Print(), out var firstParamValue) &&
                    TryParse(mthTermeGpMult.LTerm[1].Print(), out var secondParamValue) &&
                    firstParamValue != 0 &&
                    secondParamValue != 0)
                {
                    firstParam = firstParamValue;
                    secondParam = secondParamValue;
                }
            }
        }

        /// <summary>
        /// A fraction of two nonzero numbers, such as "12/3", gives (12, 3); other all-number
        /// fractions are left undecoded.
        /// </summary>
        public static void DecodeDivision(MthTermeGpDiv mthTermeGpDiv, ref float firstParam, ref float secondParam)
        {
            if (!mthTermeGpDiv.LTerm.All(term => term is MthTermeNum))
            {
                float res = 0;
                MthTermesUtils.IsFullNumeric(mthTermeGpDiv, ref res);
                firstParam = res;
                secondParam = 1;
            }
            else
            {
                if (mthTermeGpDiv.LTerm.Count == 2 &&
                    TryParse(mthTermeGpDiv.LTerm[0].Print(), out var firstParamValue) &&
                    TryParse(mthTermeGpDiv.LTerm[1].Print(), out var secondParamValue) &&
                    firstParamValue != 0 &&
                    secondParamValue != 0)
                {
                    firstParam = firstParamValue;
                    secondParam = secondParamValue;
                }
            }
        }

        /// <summary>
        /// Return list of sushi from a String (div,add or mult)
        /// </summary>
        /// <param name="_equations">equations separated by | (ex: 1 + 2 | 3 * 3 | 10 / 5 ) </param>
        /// <param name="instantiator">zenject instantiator</param>
        /// <param name="sushiPrefab">prefab to instantiate</param>
        /// <returns>list of sushi</returns>
        public static List<Sushi> GetSushiFromEquations(string _equations, IInstantiator instantiator, Sushi sushiPrefab)
        {
            List<Sushi> listSushis = new List<Sushi>();
            // Empty pieces from a leading, trailing or doubled '|' are dropped before parsing.
            List<string> parsedString = _equations.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (parsedString.Count > 0)
            {
                foreach (string s in parsedString)
                {
                    MthTermeBase thisTerm = new MthTermeParser().Execute(s);
                    
                    MthEquationSimplifier.SimplifyTerm(thisTerm, new MthEquation.SimplifyDel(MthEquationSimplifier.SimplifyGroupInGroup), new MthEquation.SimplifyDel(MthEquationSimplifier.SimplifyEmptyGroup));
                    // A piece that throws stops the whole call; sushi already instantiated for
                    // earlier pieces are not returned.
                    Sushi currentSushi = GetSushiFromMthTermeBase(thisTerm, instantiator, sushiPrefab);
                    // Null comes only from a piece that is a number truncating to zero, which
                    // yields no sushi.
                    if (currentSushi != null)
                    {
                        listSushis.Add(currentSushi);
                    }
                }
            }

            return listSushis;
        }

        /// <summary>
        /// Instantiate and set sushi values from a MthTermeBase ( return null for a zero number, throw if the equation is not supported )
        /// </summary>
        public static Sushi GetSushiFromMthTermeBase(MthTermeBase _terme, IInstantiator instantiator, Sushi sushiPrefab)
        {
            Sushi currentSushi = null;
            if (_terme is MthTermeNum)
            {
                MthTermeNum thisTermeNum = _terme as MthTermeNum;
                // The value is truncated to int first, so 0.5 counts as zero and yields null; any
                // other whole part n gives a sushi of n by 1.
                if ((int)thisTermeNum.NumValue != 0)
                {
                    currentSushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushiPrefab);
                    currentSushi.SetValues((int)thisTermeNum.NumValue, 1);
                }
            }
            else if (_terme is MthTermeGpAdd)
            {
                MthTermeGpAdd thisTermeGPAdd = _terme as MthTermeGpAdd;
                // int.TryParse here uses the current culture, unlike the invariant TryParse
                // helper. A nonzero n repeated k times, such as "2+2+2", becomes (2, 3), and only
                // the first child's value is used.
                if (int.TryParse(thisTermeGPAdd.LTerm[0].Print(), out var firstParamInt) && firstParamInt != 0)
                {
                    currentSushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushiPrefab);
                    currentSushi.SetValues(firstParamInt, thisTermeGPAdd.LTerm.Count);
                }
                else
                {
                    throw new ArgumentException("Sushi Quiz : ERROR, ArenaContent Add equation : " + _terme.Print());
                }
            }
            else if (_terme is MthTermeGpMult)
            {
                MthTermeGpMult thisTermeMult = _terme as MthTermeGpMult;
                if (thisTermeMult.LTerm.Count == 2)
                {
                    // Both factors must print as nonzero ints: "4*6" gives (4, 6), while "4*0", or
                    // a factor that does not print as an int, throws.
                    if (int.TryParse(thisTermeMult.LTerm[0].Print(), out var firstParamInt) && int.TryParse(thisTermeMult.LTerm[1].Print(), out var secondParamInt) && firstParamInt != 0 && secondParamInt != 0)
                    {
                        currentSushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushiPrefab);
                        currentSushi.SetValues(firstParamInt, secondParamInt);
                    }
                    else
                    {
                        throw new ArgumentException("Sushi Quiz : ERROR, ArenaContent Mult equation : " + _terme.Print());
                    }
                }
                else
                {
                    throw new ArgumentException("Sushi Quiz : ERROR, ArenaContent Mult equation has to much term : " + _terme.Print());
                }
            }
            else if (_terme is MthTermeGpDiv)
            {
                MthTermeGpDiv thisTermeDiv = _terme as MthTermeGpDiv;
                if (thisTermeDiv.LTerm.Count == 2)
                {
                    // Same two-operand rule for quotients: "12/3" gives (12, 3).
                    if (int.TryParse(thisTermeDiv.LTerm[0].Print(), out var firstParamInt) && int.TryParse(thisTermeDiv.LTerm[1].Print(), out var secondParamInt) && firstParamInt != 0 && secondParamInt != 0)
                    {
                        currentSushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushiPrefab);
                        currentSushi.SetValues(firstParamInt, secondParamInt);
                    }
                    else
                    {
                        throw new ArgumentException("Sushi Quiz : ERROR, ArenaContent Div equation : " + _terme.Print());
                    }
                }
                else
                {
                    throw new ArgumentException("Sushi Quiz : ERROR, ArenaContent Div equation has to much term : " + _terme.Print());
                }
            }
            else
            {
                throw new ArgumentException("Sushi Quiz : ERROR, ArenaContent equation, type not recognized : " + _terme.Print());
            }

            return currentSushi;
        }

        private static bool TryParse(string value, out float result)
        {
            // NumberStyles.Number accepts a leading sign, a decimal point and thousands
            // separators, read with the invariant culture so '.' is the decimal mark everywhere.
            return float.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Generate a list of random int including valueToInclude
        /// </summary>
        public static List<int> CreateRandomIntListIncludingValue(int valueToInclude, int listSize, int minRandomValue, int maxRandomValue)
        {
            // The result has listSize + 1 entries: valueToInclude plus listSize draws from
            // minRandomValue to maxRandomValue inclusive, since the + 1 below offsets
            // Random.Range's exclusive upper bound for ints.
            List<int> results = new List<int>();

            results.Add(valueToInclude);
            // Uniqueness is enforced only when the range can supply enough distinct values: min 1
            // and max 5 allow 4 draws, so with valueToInclude inside the range all 5 entries
            // differ, while a larger listSize allows duplicates.
            bool listSizeIsAccepted = listSize <= maxRandomValue - minRandomValue;
            for (int i = 0; i < listSize; i++)
            {
                int value = UnityEngine.Random.Range(minRandomValue, maxRandomValue + 1);
                if (listSizeIsAccepted)
                {
                    //Prevent infinite loop
                    while (results.Contains(value))
                    {
                        value = UnityEngine.Random.Range(minRandomValue, maxRandomValue + 1);
                    }
                }

                results.Add(value);
            }

            results = AppUtils.RandomList(results);
            return results;
        }
    }
}
