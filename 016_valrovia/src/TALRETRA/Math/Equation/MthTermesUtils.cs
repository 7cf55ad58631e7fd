/*
 * Static helpers that work on a tree of math terms, in which groups hold child terms in LTerm,
 * every term may carry a Pow and a Parent link, and a division group has a Numerator and a
 * Denominator. They answer where a term sits, work out signs by counting negative factors, collect
 * terms by type, build operator nodes, and restructure groups in place (developing products,
 * factorising, putting fractions over one denominator). They also compare terms as equal or
 * opposite, evaluate fully numeric trees to a float and replace terms matched by a string. The
 * only shared state is the read-only prime table used by FirstFactor, and many methods mutate the
 * groups handed to them.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using TALRETRA.Utils;

namespace TALRETRA.Math.Equation
{

    public static class MthTermesUtils
    {


        /// <summary>
        /// The 25 primes below 100, tried in ascending order by FirstFactor; a factor larger than
        /// 97 is never split off.
        /// </summary>
        private static List<int> m_LFirstFactor = new List<int>()
        {
            2,	3,	5,	7,	11,	13,	17,	19,	23,	29,	31,	37,	41,	43,	47,	53,	59,	61,	67,	71,	73,	79,	83,	89,	97
        };




        /// <summary>
        /// True only when the direct parent is a division and its Denominator's own term list holds
        /// this exact instance; a term nested deeper under the denominator returns false here,
        /// which IsDenominatorRecurs handles.
        /// </summary>
        public static bool IsDenominator(MthTermeBase _terme)
        {
            bool returnValue = false;

            if (_terme.Parent !=null && _terme.Parent is MthTermeGpDiv)
            {
                var gpDiv = _terme.Parent as MthTermeGpDiv;

                returnValue = gpDiv.Denominator.LTerm.Contains(_terme);
            }

            return returnValue;
        }

        /// <summary>
        /// Climbs from the term towards the root, testing at each level the term on the path with
        /// IsDenominator. It stops at the nearest division found this way and returns it through
        /// _gpDiv. The out value stays null and the result false when the root is passed without a
        /// match.
        /// </summary>
        public static bool IsDenominatorRecurs(MthTermeBase _terme, out MthTermeGpDiv _gpDiv)
        {
            bool returnValue = false;

            MthTermeGpBase parent = _terme.Parent;
            MthTermeBase child = _terme;

            _gpDiv = null;

            while (parent != null)
            {
                if (parent is MthTermeGpDiv && IsDenominator(child))
                {
                    returnValue = true;
                    _gpDiv = parent as MthTermeGpDiv;
                    break;
                }

                // Moving one level up: the former parent becomes the term tested on the next pass.
                child = parent;
                parent = child.Parent;
            }

            return returnValue;
        }

        public static bool IsNumerator(MthTermeBase _terme)
        {
            bool returnValue = false;

            if (_terme.Parent!=null && _terme.Parent is MthTermeGpDiv)
            {
                returnValue = (_terme.Parent as MthTermeGpDiv).Numerator.LTerm.Contains(_terme);
            }

            return returnValue;
        }


        /// <summary>
        /// Any sign other than POSITIV maps to -1, so the result is always 1 or -1.
        /// </summary>
        public static int MthSignToInt(MthSign _sign)
        {
            return _sign == MthSign.POSITIV ? 1 : -1;
        }


        /// <summary>
        /// Unity's Mathf.Sign returns 1 for zero, so 0 maps to POSITIV; only negative values give
        /// NEGATIV.
        /// </summary>
        public static MthSign MthIntToSign(int _value)
        {
            return Mathf.Sign(_value) >= 0 ? MthSign.POSITIV : MthSign.NEGATIV;
        }


        /// <summary>
        /// A missing power is reported as a fresh number 1 that is not attached to the tree, so
        /// changing the returned term has no effect on _tr when it had no power.
        /// </summary>
        public static MthTermeBase GetPow(MthTermeBase _tr)
        {
            MthTermeBase returnValue = _tr.Pow;

            if (returnValue==null)
            {
                returnValue = new MthTermeNum(1);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns 1 or -1 for string terms, products and divisions, and 0 for any other type;
        /// callers that count negatives treat that 0 as not negative.
        /// </summary>
        public static int ComputeSign(MthTermeBase _term)
        {
            int returnValue = 0;

            if (_term is MthTermeStr)
            {
                returnValue = MthSignToInt(_term.Sign);
            }
            else if (_term is MthTermeGpMult)
            {
                returnValue = SignGpMult(_term as MthTermeGpMult);
            }
            else if (_term is MthTermeGpDiv)
            {
                returnValue = SignGpDiv(_term as MthTermeGpDiv);
            }

            return returnValue;
        }







        /// <summary>
        /// For example NEGATIV with _bracket true gives "(-)", and POSITIV without it gives "+".
        /// </summary>
        public static string MthSignToString(MthSign _sign, bool _bracket = false)
        {
            string signedString = _bracket ? "(" : "";

            signedString += _sign == MthSign.POSITIV ? "+" : "-";

            signedString += _bracket ? ")" : "";

            return signedString;
        }





        /// <summary>
        /// Typed wrapper: runs the untyped search filtered on T and casts each hit, appending to
        /// _Termes without clearing what it already holds.
        /// </summary>
        public static void GetTermes<T>(bool _recurs, ref List<T> _Termes, MthTermeBase _origin, bool _Pow=false) where T:MthTermeBase
        {
            var baseListe = new List<MthTermeBase>();
            GetTermes(_recurs, ref baseListe, _origin, _Pow, typeof(T));

            for (int i = 0; i < baseListe.Count; i++)
            {
                _Termes.Add((T)baseListe[i]);
            }
        }

        /// <summary>
        /// The origin group itself is never added, only its descendants; a non-group origin is
        /// passed to the filter and may be added itself. With _recurs, each child group is added
        /// before its own children (pre-order). When powers are requested, the power of a child
        /// group is left to the recursive call at 166 so it is not collected twice, and the
        /// origin's own power is collected last.
        /// </summary>
        public static void GetTermes(bool _recurs, ref List<MthTermeBase> _Termes, MthTermeBase _origin, bool _Pow = false, params System.Type[] _types)
        {
            if (_origin is MthTermeGpBase)
            {
                var gpTerme = _origin as MthTermeGpBase;

                for (int ii = 0; ii < gpTerme.LTerm.Count; ii++)
                {
                    GetTermes_LL(_recurs, ref _Termes, gpTerme.LTerm[ii], _Pow && !(_recurs && gpTerme.LTerm[ii] is MthTermeGpBase), _types);

                    if (_recurs && gpTerme.LTerm[ii] is MthTermeGpBase)
                    {
                        GetTermes(_recurs, ref _Termes, gpTerme.LTerm[ii], _Pow, _types);
                    }
                }

                if (_Pow && _origin.Pow != null)
                {
                    GetTermes_LL(true, ref _Termes, _origin.Pow, _Pow, _types);
                }

            }
            else
            {
                GetTermes_LL(_recurs, ref _Termes, _origin, _Pow, _types);
            }

        }

        /// <summary>
        /// With no types given every term passes; otherwise the term's exact type or any subclass
        /// of a listed type passes. The power subtree is always searched recursively, whatever
        /// _recurs says.
        /// </summary>
        public static void GetTermes_LL(bool _recurs, ref List<MthTermeBase> _Termes, MthTermeBase _trm, bool _Pow = false, params System.Type[] _types)
        {
            bool ok = false;

            if (_types.Length == 0)
            {
                ok = true;
            }
            else
            {
                var TrmType = _trm.GetType();

                for (int ii = 0; ii < _types.Length; ii++)
                {
                    if (TrmType == _types[ii] || TrmType.IsSubclassOf(_types[ii]))
                    {
                        ok = true;
                        break;
                    }
                }
            }


            if (ok)
            {
                _Termes.Add(_trm);
            }

            if (_Pow && _trm.Pow != null)
            {
                GetTermes(true, ref _Termes, _trm.Pow, _Pow, _types);
            }
        }








        /// <summary>
        /// Collects with no type filter, then filters on Compare against the parsed value, so
        /// matching covers numeric evaluation and sorted printing rather than object identity.
        /// </summary>
        public static void GetTermes(bool _recurs, ref List<MthTermeBase> _Termes, MthTermeBase _origin, MthTermeBase _value, bool _Pow = false)
        {
            var baseListe = new List<MthTermeBase>();
            GetTermes(_recurs, ref baseListe, _origin, _Pow);

            // Every term not equal to the value is removed. Terms equal to its opposite are kept
            // too, because Compare returns -1 for them, which is non-zero.
            baseListe.RemoveAll(t => Compare(_value, t) == 0);

            _Termes.AddRange(baseListe);
        }


        /// <summary>
        /// The string is parsed into a term tree first, then matched as in the overload above.
        /// </summary>
        public static void GetTermes(bool _recurs, ref List<MthTermeBase> _Termes, MthTermeBase _origin, string _value, bool _Pow = false)
        {
            var parser = new MthTermeParser();
            var val = parser.Execute(_value); ;

            GetTermes(_recurs, ref _Termes, _origin, val, _Pow);
        }




        /// <summary>
        /// A copy of the child list is walked because ReplaceTerme changes LTerm during the loop.
        /// Each child gets its own clone of _value, so with "*" and 2 the group a, b becomes a*2,
        /// b*2 with no shared 2 between them.
        /// </summary>
        public static MthTermeGpBase OperateOnChild(MthTermeGpBase _gpBase, string _operator, MthTermeBase _value)
        {
            List<MthTermeBase> temo = new List<MthTermeBase>();
            temo.AddRange(_gpBase.LTerm);

            for (int ii = 0; ii < temo.Count; ii++)
            {
                var newTrm = Operate(temo[ii], Clone_LL(_value), _operator);
                _gpBase.ReplaceTerme(temo[ii], newTrm);
            }

            return _gpBase;
        }




        /// <summary>
        /// An operator outside the five listed leaves the result null. "^" does not build a group;
        /// it returns whatever SetPow returns on the first term.
        /// </summary>
        public static MthTermeBase Operate(MthTermeBase _terme1, MthTermeBase _terme2, string _operator)
        {
            MthTermeBase returnValue = null;

            switch (_operator)
            {

                case "+":
                    returnValue = new MthTermeGpAdd(_terme1, _terme2);
                    break;
                case "-":
                    returnValue = new MthTermeGpSub(_terme1, _terme2);
                    break;
                case "*":
                    returnValue = new MthTermeGpMult(_terme1, _terme2);
                    break;
                case "/":
                    returnValue = new MthTermeGpDiv(_terme1, _terme2);
                    break;
                case "^":
                    // a ^ b
                    returnValue = _terme1.SetPow(_terme2);
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Same dispatch as Operate but over any number of operands, plus cos and sin. For "^" only
        /// the first two operands are used.
        /// </summary>
        public static MthTermeBase Operate2(string _operator, params MthTermeBase[] _termes)
        {
            MthTermeBase returnValue = null;

            switch (_operator)
            {

                case "+":
                    returnValue = new MthTermeGpAdd(_termes);
                    break;
                case "-":
                    returnValue = new MthTermeGpSub(_termes);
                    break;
                case "*":
                    returnValue = new MthTermeGpMult(_termes);
                    break;
                case "/":
                    returnValue = new MthTermeGpDiv(_termes);
                    break;
                case "^":
                    // a ^ b
                    returnValue = _termes[0].SetPow(_termes[1]);
                    break;
                case "cos":
                    returnValue = new MthTermeCosinus(_termes);
                    break;
                case "sin":
                    returnValue = new MthTermeSinus(_termes);
                    break;
            }

            return returnValue;
        }








        /// <summary>
        /// Only direct children are checked, so the product passes when every child is an
        /// MthTermeStr or a subclass, such as a*b; a product with a nested group or a number of
        /// another type fails.
        /// </summary>
        public static bool IsAlphaNum(MthTermeGpMult _gp)
        {
            List<MthTermeStr> ltrmStr = new List<MthTermeStr>();
            GetTermes<MthTermeStr>(false, ref ltrmStr, _gp, false);

            return ltrmStr.Count == _gp.LTerm.Count;
        }

        /// <summary>
        /// With _sorted, each child prints in its sorted form and the resulting strings are sorted
        /// too, so two groups with the same children in different order give equal lists.
        /// </summary>
        public static List<string> ChildValue(MthTermeGpBase _gpBase, int _signed, bool _sorted, bool _pow=false)
        {
            List<string> LReturnValue = new List<string>();

            for (int ii = 0; ii < _gpBase.LTerm.Count; ii++)
            {
                if (_sorted)
                {
                    LReturnValue.Add(_gpBase.LTerm[ii].SortedPrint(_signed, _pow));
                }
                else
                {
                    LReturnValue.Add(_gpBase.LTerm[ii].Print(_signed, _pow));
                }
            }

            if (_sorted)
            {
                LReturnValue.Sort();
            }

            return LReturnValue;
        }



        /// <summary>
        /// Only the five binary symbols count; names that Operate2 accepts, such as cos or sin,
        /// return false, and so does null.
        /// </summary>
        public static bool IsOperator(string _value)
        {
            bool returnValue = false;

            if (_value != null)
            {
                if (_value == "+" || _value == "-" || _value == "*" || _value == "^" || _value == "/")
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }




        /// <summary>
        /// Parity of negative children: two negatives give 1, three give -1; children whose
        /// ComputeSign is 0 do not count.
        /// </summary>
        public static int SignGpAdd(MthTermeGpAdd _gp)
        {
            var termes = _gp.LTerm;
            int negativ = 0;

            for (int ii = 0; ii < termes.Count; ii++)
            {
                if (ComputeSign(termes[ii]) == -1)
                {
                    negativ++;
                }
            }

            return negativ % 2 == 0 ? 1 : -1;
        }



        /// <summary>
        /// Same parity rule as SignGpAdd, applied to the children of a subtraction.
        /// </summary>
        public static int SignGpSub(MthTermeGpSub _gp)
        {
            var termes = _gp.LTerm;
            int negativ = 0;

            for (int ii = 0; ii < termes.Count; ii++)
            {
                if (ComputeSign(termes[ii]) == -1)
                {
                    negativ++;
                }
            }

            return negativ % 2 == 0 ? 1 : -1;
        }

        /// <summary>
        /// Product of both sides' parities, so a negative numerator over a negative denominator
        /// gives 1.
        /// </summary>
        public static int SignGpDiv(MthTermeGpDiv _gp)
        {
            var sign = SignGpMult(_gp.Numerator);
            sign *= SignGpMult(_gp.Denominator);

            return sign;
        }


        /// <summary>
        /// Even number of negative factors gives 1, odd gives -1; an empty product gives 1.
        /// </summary>
        public static int SignGpMult(MthTermeGpMult _gp)
        {
            var termes = _gp.LTerm;
            int negativ = 0;

            for (int ii = 0; ii < termes.Count; ii++)
            {
                if (ComputeSign(termes[ii]) == -1)
                {
                    negativ++;
                }
            }

            return negativ % 2 == 0 ? 1 : -1;
        }



        //Je test une methode qui développe un truc de type (a+b)(c+d)
        public static bool Develop_LL(MthTermeGpBase _gpBase)
        {
            // Returns true only when the tree was restructured; in every other case nothing is
            // changed.
            bool actionDone = false;

            //je vais voir si le parent est de type mult et qu'il a un autre terme que je dois développer
            if (_gpBase is MthTermeGpAdd || _gpBase is MthTermeGpSub)
            {

                // Product case, e.g. (a-b)*c: the sum leaves the product, and the first remaining
                // factor (c) is distributed over its terms. Any further factors stay in the
                // product beside the new sum.
                if (_gpBase.Parent is MthTermeGpMult && _gpBase.Parent.LTerm.Count > 1)
                {
                    actionDone = true;
                    var gpMult = _gpBase.Parent as MthTermeGpMult;
                    gpMult.RemoveTerme(_gpBase);
                    var term2 = gpMult.LTerm[0]; //Normalement, c'est forcéemnt un unitaire

                    // ====== ai-je une soustraction? => je passe tt à + mais je passe le signe en negatif ====== 
                    MthTermeGpBase newAdd = new MthTermeGpAdd();

                    // Subtraction terms after the first get their sign flipped in place so the
                    // result can be built as an addition: a-b becomes a + (-b).
                    if (_gpBase is MthTermeGpSub)
                    {
                        for (int ii = 1; ii < _gpBase.LTerm.Count; ii++)
                        {
                            _gpBase.LTerm[ii].InverseSign();
                        }
                    }

                    // The original terms are reused and each gets its own clone of the factor,
                    // giving a*c + (-b)*c; the factor then leaves the product and the new sum
                    // takes its place.
                    for (int ii = 0; ii < _gpBase.LTerm.Count; ii++)
                    {
                        var trm = Operate(_gpBase.LTerm[ii], Clone_LL(term2), "*");
                        newAdd.AddTerme(trm);
                    }

                    gpMult.RemoveTerme(term2);
                    gpMult.AddTerme(newAdd);
                }
                else if (_gpBase.Parent is MthTermeGpDiv)
                {
                    var gpDiv = _gpBase.Parent as MthTermeGpDiv;

                    // Recorded before any removal, since taking the sum's terms out and the
                    // siblings off the division changes what the tree holds.
                    bool isDeno = IsDenominator(_gpBase);

                    List<MthTermeBase> brothers = new List<MthTermeBase>();
                    brothers = gpDiv.GetBrother(_gpBase);

                    if (brothers.Count>0)
                    {
                        actionDone = true;
                        List<MthTermeBase> elmtsGp = new List<MthTermeBase>();
                        elmtsGp.AddRange(_gpBase.LTerm);

                        // Empties the sum and takes every sibling off the division, so both lists
                        // are held only by the local copies.
                        for (int ii = 0; ii < elmtsGp.Count; ii++)
                        {
                            _gpBase.RemoveTerme(elmtsGp[ii]);
                        }

                        for (int ii = 0; ii < brothers.Count; ii++)
                        {
                            gpDiv.RemoveTerme(brothers[ii]);
                        }


                        // Refills the sum with every element-by-sibling product, both sides
                        // cloned: 2 elements and 3 siblings give 6 products. The flag follows the
                        // convention used with AddTerme_LL elsewhere in this class, -1 when the
                        // sum was in the denominator, 1 otherwise.
                        for (int ii = 0; ii < elmtsGp.Count; ii++)
                        {

                            for (int jj = 0; jj < brothers.Count; jj++)
                            {
                                _gpBase.AddTerme_LL(new MthTermeGpMult(Clone_LL(elmtsGp[ii]), Clone_LL(brothers[jj])), isDeno ? -1 : 1);
                            }
                        }
                    }
                }

            }

            return actionDone;
        }


        /// <summary>
        /// Only sums and subtractions are factorised; any other group is left untouched and an
        /// empty product is returned. Each term is replaced by a clone divided by a clone of the
        /// factor. The divided group is cloned, the original is emptied and then holds a single
        /// product of the factor and that clone, so 2x+4 by 2 keeps its place in the tree as
        /// 2*(2x/2 + 4/2). The divisions are not simplified.
        /// </summary>
        public static MthTermeGpMult Factorise_LL(MthTermeBase _factor, MthTermeGpBase _gpBase)
        {
            MthTermeGpMult gpMult = new MthTermeGpMult();

            if (_gpBase is MthTermeGpAdd || _gpBase is MthTermeGpSub)
            {
                var termes = _gpBase.LTerm;
                for (int ii = 0; ii < termes.Count; ii++)
                {
                    _gpBase.ReplaceTerme(termes[ii], Operate(Clone_LL(termes[ii]), Clone_LL(_factor), "/"));
                }

                var clonedBase = Clone_LL(_gpBase);
                _gpBase.RemoveAll();

                gpMult.AddTerme(_factor, clonedBase);

                _gpBase.AddTerme(gpMult);
            }

            return gpMult;
        }

        /// <summary>
        /// The factor string is parsed into a term tree and handled as in the overload above.
        /// </summary>
        public static MthTermeGpMult Factorise_LL(string _factor, MthTermeGpBase _gpBase)
        {
            var parser = new MthTermeParser();
            var val = parser.Execute(_factor);

            return Factorise_LL(val, _gpBase);
        }


        /// <summary>
        /// Splits a term into a numeric coefficient and the rest, working on a clone so _trm is not
        /// changed. Returns false, with a null term and 0, for any type it does not handle.
        /// </summary>
        public static bool AbsoluteValue(MthTermeBase _trm, out MthTermeBase _absTherme, out float _value)
        {
            var pTrm = Clone_LL(_trm);

            if (pTrm is MthTermeGpMult || pTrm is MthTermeGpDiv)
            {
                var gpBase = pTrm as MthTermeGpBase;

                var lNums = new List<MthTermeNum>();
                // Only direct numeric children are gathered; those IsDenominator reports and those
                // with a power stay in the term, and if none remain the coefficient stays 1.
                MthTermesUtils.GetTermes<MthTermeNum>(false, ref lNums, gpBase);
                lNums.RemoveAll(c => MthTermesUtils.IsDenominator(c));
                lNums.RemoveAll(Trm => Trm.Pow != null);

                float value = 1;
                for (int ii = 0; ii < lNums.Count; ii++)
                {
                    value *= lNums[ii].NumSignedValue;
                }

                gpBase.RemoveTerme(lNums);

                // The sign is read from the untouched original. The remainder is made
                // non-negative, and the coefficient is given the original sign: with an original
                // sign of -1 and a product of 3, the value becomes -3.
                int initSign = ComputeSign(_trm);
                if (ComputeSign(gpBase) < 0)
                {
                    gpBase.InverseSign();
                }

                if (Mathf.Sign(value) != initSign)
                {
                    value *= -1;
                }

                _absTherme = gpBase;

                // A division whose numerator lost every number gets a 1 put back, so 6/x yields 6
                // and 1/x.
                if (_absTherme is MthTermeGpDiv)
                {
                    var tr = _absTherme as MthTermeGpDiv;
                    if (tr.Numerator.LTerm.Count ==0)
                    {
                        tr.AddTerme_LL(new MthTermeNum(1), 1);
                    }
                }
              
                _value = value;

                return true;
            }
            else if (pTrm is MthTermeGpAdd || pTrm is MthTermeGpSub)
            {
                // Sums and subtractions are not split: the coefficient is 1 and the whole term is
                // cloned unchanged.
                _value = 1;
                _absTherme = Clone_LL(_trm);
                return true;
            }
            else if (pTrm is MthTermeStr)
            {
                // The unsigned print is re-parsed to drop the sign, and the sign moves into the
                // value as 1 or -1.
                _absTherme = MthTermeStr.Parse(_trm.Print(0, false));
                _value = 1 * MthSignToInt(_trm.Sign);
                return true;
            }
            else
            {
                TALRETRA.Utils.Logger.Log("Absolute value : unknow type", "main");

                _value = 0;
                _absTherme = null;
                return false;
            }
        }






        /// <summary>
        /// return -1 if _terme1 = -_terme2
        /// return 0 if _terme1 != _terme2
        /// return 1 if _terme1= _terme2
        /// </summary>
        /// <param name="_terme1"></param>
        /// <param name="_terme2"></param>
        /// <returns></returns>
        public static int Compare(string _terme1, string _terme2)
        {
            // Both strings are parsed with one parser, then compared as trees.
            var parser = new MthTermeParser();
            var term1 = parser.Execute(_terme1);
            var term2 = parser.Execute(_terme2);

            return Compare(term1, term2);
        }


        /// <summary>
        /// return -1 if _terme1 = -_terme2
        /// return 0 if _terme1 != _terme2
        /// return 1 if _terme1= _terme2
        /// </summary>
        /// <param name="_terme1"></param>
        /// <param name="_terme2"></param>
        /// <returns></returns>
        public static int Compare(MthTermeBase _terme1, MthTermeBase _terme2)
        {
            // A null on either side gives 0.
            int returnValue = 0;

            MthTermeBase term1 = _terme1;
            MthTermeBase term2 = _terme2;

            if (term1 != null && term2 != null)
            {
                // Fully numeric terms are compared by value: 3 and 3 give 1, 3 and -3 give -1, 3
                // and 4 give 0. This runs before the type check, so 6/2 and 3 count as equal.
                if (IsFullNumeric(_terme1) && IsFullNumeric(_terme2))
                {
                    float val1 = 0;
                    float val2 = 0;

                    IsFullNumeric(_terme1, ref val1);
                    IsFullNumeric(_terme2, ref val2);

                    if (val1==val2)
                    {
                        returnValue =  1;
                    }
                    else
                    {
                        returnValue = Mathf.Abs(val1) == Mathf.Abs(val2) ? -1: 0;
                    }
                }
                else if (term1.GetType() == term2.GetType())
                {
                    if (term1 is MthTermeStr)
                    {
                        // The signed print decides equality, and when only the unsigned print
                        // matches, the strings are opposite: -a against a gives -1.
                        if (term1.Print(1, false) == term2.Print(1, false))
                        {
                            returnValue = 1;
                        }
                        else if (term1.Print(0, false) == term2.Print(0, false))
                        {
                            returnValue = -1;
                        }
                    }
                    else if (term1 is MthTermeGpAdd || term1 is MthTermeGpSub)
                    {
                        if (term1.SortedPrint(1, false) == term2.SortedPrint(1, false))
                        {
                            returnValue = 1;
                        }
                        else
                        {
                            float val1 =0, val2 =0;

                            //Necessaire pour gérer les faux cas 
                            //(ex 1-2 et 2-1, dont le signe est le contraire, meme si ca vaut 1- -1 comme -2+1)
                            if (IsFullNumeric(term1 as MthTermeGpBase, ref val1)
                                && IsFullNumeric(term2 as MthTermeGpBase, ref val2)
                                && Mathf.Abs(val1) == Mathf.Abs(val2)) // 2-2 is a well case
                            {
                                returnValue = -1;
                            }
                            else
                            {
                                // Non-numeric sums start at 0, and only a full one-to-one match
                                // of their terms turns the result into 1.
                                returnValue = 0;

                                var lTerm1 = new List<MthTermeBase>();
                                lTerm1.AddRange((term1 as MthTermeGpBase).LTerm);
                                var lTerm2 = new List<MthTermeBase>();
                                lTerm2.AddRange((term2 as MthTermeGpBase).LTerm);

                                // Each term of the first sum must claim a distinct equal term of
                                // the second, removed once matched so duplicates are counted: a+a
                                // against a+b fails on the second a.
                                if (lTerm1.Count == lTerm2.Count)
                                {
                                    for (int ii = 0; ii < lTerm1.Count; ii++)
                                    {
                                        var found = false;
                                        for (int jj = 0; jj < lTerm2.Count; jj++)
                                        {
                                            if (Compare(lTerm1[ii], lTerm2[jj]) == 1)
                                            {
                                                found = true;
                                                lTerm2.RemoveAt(jj);
                                                break;
                                            }
                                        }

                                        if (!found)
                                        {
                                            //not equal
                                            returnValue = 0;
                                            return returnValue;
                                        }
                                    }

                                    //equal
                                    returnValue = 1;
                                }
                            }                        
                        }
                    }
                    else if (term1 is MthTermeGpMult || term2 is MthTermeGpDiv)
                    {
                        // Equal signed sorted prints mean equal. When only the unsigned prints
                        // match, both clones are sorted the same way and their children are paired
                        // by position. The per-pair results are multiplied, so any 0 gives 0 and
                        // an odd count of -1 gives -1: 2*x against -2*x gives -1 times 1, that is
                        // -1.
                        if (term1.SortedPrint(1, false) == term2.SortedPrint(1, false))
                        {
                            returnValue = 1;
                        }
                        else if (term1.SortedPrint(0, false) == term2.SortedPrint(0, false))
                        {
                            MthTermeGpBase gp1 = Clone_LL<MthTermeGpBase>(term1);
                            MthTermeGpBase gp2 = Clone_LL<MthTermeGpBase>(term2);

                            gp1.Sort(-1);
                            gp2.Sort(-1);

                            int compInt = 1;
                            for (int ii = 0; ii < gp1.LTerm.Count; ii++)
                            {
                                compInt*=Compare(gp1.LTerm[ii], gp2.m_LTerme[ii]);
                            }

                            returnValue = compInt ;
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A number is numeric; a group is numeric only if every child is, recursively, so an empty
        /// group also counts. Any other type is not.
        /// </summary>
        public static bool IsFullNumeric(MthTermeBase _trmBase)
        {
            bool isNum = false;

            if (_trmBase is MthTermeNum)
            {
                isNum = true;
            }
            else if (_trmBase is MthTermeGpBase)
            {

                isNum = true;

                var gb = _trmBase as MthTermeGpBase;

                for (int ii = 0; ii < gb.LTerm.Count; ii++)
                {
                    isNum &= IsFullNumeric(gb.LTerm[ii]);
                }
               
            }
          
            return isNum;
        }


        /// <summary>
        /// When the term is not fully numeric, _value is left as it was and false is returned.
        /// </summary>
        public static bool IsFullNumeric(MthTermeBase _trmBase, ref float _value)
        {
            bool returnValue = IsFullNumeric(_trmBase);

            if (returnValue)
            {
                //normalement, je n'ai jamais -6/ +3 (toujours -6/ -3)
                if (_trmBase is MthTermeNum)
                {
                    _value = (_trmBase as MthTermeNum).NumSignedValue;
                }
                else if (_trmBase is MthTermeGpBase)
                {

                    var gb = _trmBase as MthTermeGpBase;

                    //addition
                    if (gb is MthTermeGpAdd)
                    {
                        IsFullNumeric(gb.LTerm[0], ref _value);

                        for (int ii = 1; ii < gb.LTerm.Count; ii++)
                        {
                            float temp = 0;
                            IsFullNumeric(gb.LTerm[ii], ref temp);
                            _value += temp;
                        }
                    }
                    else if(gb is  MthTermeGpSub)
                    {
                        IsFullNumeric(gb.LTerm[0], ref _value);

                        for (int ii = 1; ii < gb.LTerm.Count; ii++)
                        {
                            float temp = 0;
                            IsFullNumeric(gb.LTerm[ii], ref temp);
                            _value -= temp;
                        }
                    }
                    else if (gb is MthTermeGpMult)
                    {
                        IsFullNumeric(gb.LTerm[0], ref _value);

                        for (int ii = 1; ii < gb.LTerm.Count; ii++)
                        {
                            float temp = 0;
                            IsFullNumeric(gb.LTerm[ii], ref temp);
                            _value *= temp;
                        }
                    }
                    else if (gb is MthTermeGpDiv)
                    {
                        // Both sides are evaluated as whole subtrees and divided as floats, so 6
                        // over 4 gives 1.5.
                        var dv = _trmBase as MthTermeGpDiv;

                        float num = 0; float den = 0;

                        IsFullNumeric(dv.Numerator, ref num);
                        IsFullNumeric(dv.Denominator, ref den);

                        _value = num / den;
                    }
                }
            }

            return returnValue;
        }



        /// <summary>
        /// Delegates to the term's own Clone.
        /// </summary>
        public static MthTermeBase Clone_LL(MthTermeBase _terme)
        {
            return _terme.Clone();
        }

        /// <summary>
        /// The cast throws InvalidCastException when the clone is not a T.
        /// </summary>
        public static T Clone_LL<T>(MthTermeBase _terme) where T : MthTermeBase
        {
            return (T)Clone_LL(_terme);
        }





        /// <summary>
        /// Trial division by the table, restarting from 2 after each hit (ii = -1 becomes 0 on the
        /// next pass) so repeated factors are found. For 12: 2 leaves 6, 2 leaves 3, then 3 &lt;= 3
        /// stops the loop and 3 is appended, giving 2, 2, 3. The loop stops once the remainder is
        /// no larger than the prime being tried, and the remainder is always appended last.
        /// </summary>
        public static List<MthTermeNum> FirstFactor(MthTermeNum _Num)
        {
            var retourne = new List<MthTermeNum>(20);
            var val = _Num.NumValue;

            for (int ii = 0; ii < m_LFirstFactor.Count; ii++)
            {
                if (val <= m_LFirstFactor[ii])
                {
                    break;
                }

                if (val % m_LFirstFactor[ii] == 0)
                {
                    retourne.Add(new MthTermeNum(m_LFirstFactor[ii]));
                    val /= m_LFirstFactor[ii];
                    ii = -1;
                }
            }

            // Only this last factor carries the sign of the original number; for -12 the result is
            // 2, 2, -3. An input of 1 yields just 1.
            retourne.Add(new MthTermeNum(val * Mathf.Sign(_Num.NumSignedValue)));

            return retourne;
        }






        ///Toutes les fractions en paramètres doivent être non-factorisées, du genre :
        /// (4x/8y)
        public static bool PutAllDivToSameDeno(List<MthTermeGpDiv> _lDiv)
        {
            // At least two fractions are needed, and each must be fully numeric; one failure makes
            // the whole call change nothing and return false.
            bool actionDone = _lDiv.Count > 1;

            //je vérifie que tous les termes sont numériques
            if (actionDone)
            {
                for (int ii = 0; ii < _lDiv.Count; ii++)
                {
                    if (!IsFullNumeric(_lDiv[ii]))
                    {
                        actionDone = false;
                    }
                }
            }



            // ==== Déjà, je vérifie que les dénomninateurs sont différents ====
            if (actionDone)
            {
                List<float> lDenoTemp = new List<float>();
                for (int ii = 0; ii < _lDiv.Count; ii++)
                {
                    float val = 0;
                    // The signed value of each denominator, kept in list order so index ii matches
                    // fraction ii below.
                    IsFullNumeric(_lDiv[ii].Denominator, ref val);
                    lDenoTemp.Add(val);
                }


                var lDeno = new List<float>();
                lDeno.AddRange(lDenoTemp);
                for (int ii = 0; ii < lDeno.Count; ii++)
                {
                    lDeno[ii] = Mathf.Abs(lDeno[ii]);
                }

                // The comparison uses absolute values, so denominators 2 and -2 count as the same
                // and leave the fractions untouched.
                lDeno = lDeno.Distinct().ToList();

                if (lDeno.Count> 1)
                {
                    //je crée les nouveaux dénominateurs
                    float newDeno = lDenoTemp[0];
                    for (int ii = 1; ii < lDenoTemp.Count; ii++)
                    {
                        newDeno *= lDenoTemp[ii];
                    }


                    //je reconstitue numérateur et dénominateur de chaque termes
                    for (int ii = 0; ii < _lDiv.Count; ii++)
                    {
                        // Each numerator gains the product of every other denominator: for 1/2 and
                        // 1/3, the first gains 3 and the second gains 2, both over 6.
                        float newNum = 1;

                        for (int jj = 0; jj < lDenoTemp.Count; jj++)
                        {
                            if (ii!=jj)
                            {
                                newNum *= lDenoTemp[jj];
                            }
                        }

                        _lDiv[ii].AddTerme_LL(new MthTermeNum(newNum), 1);

                        // The old denominator is emptied before the new one goes in, then
                        // MAJFromNumDeno is called on the rebuilt fraction.
                        _lDiv[ii].Denominator.RemoveAll();
                        _lDiv[ii].AddTerme_LL(new MthTermeNum(newDeno), -1);

                        _lDiv[ii].MAJFromNumDeno();
                    }
                }
                else
                {
                    actionDone = false;
                }

            }


            return actionDone;
        }

        /// <summary>
        /// Walks every child and every power. Groups are descended into and never compared
        /// themselves, so only leaf terms and non-group powers can be replaced; a source such as
        /// "a+b" never matches a whole group.
        /// </summary>
        public static void FindAndReplace(MthTermeGpBase _root, string _source, string _value)
        {
            for (int i = 0; i < _root.m_LTerme.Count; i++)
            {
                var trm = _root.m_LTerme[i];
                if (trm is MthTermeGpBase)
                {
                    FindAndReplace(trm as MthTermeGpBase, _source, _value);
                }
                else
                {
                    FindAndReplace_LL(trm, _source, _value);
                }

                if (trm.Pow != null)
                {
                    if (trm.Pow is MthTermeGpBase)
                    {
                        FindAndReplace(trm.Pow as MthTermeGpBase, _source, _value);
                    }
                    else
                    {
                        FindAndReplace_LL(trm.Pow, _source, _value);
                    }
                }
            }
        }

        public static void FindAndReplace_LL(MthTermeBase _trm, string _source, string _value)
        {
            var parser = new MthTermeParser();
            // The term's printed form is parsed back and compared with the source, so a match may
            // be equal (1) or opposite (-1).
            var equal = Compare(_source, _trm.Print_LL(-1, false));

            if (equal != 0)
            {
                // The replacement is parsed fresh for each match, so no two replaced terms share a
                // node.
                var valTrm = parser.Execute(_value);

                // The replacement takes over the matched term's power and power-sign flag, and
                // gets its sign flipped when the match was opposite: replacing a by b turns -a
                // into -b.
                if (_trm.Pow != null)
                {
                    valTrm.SetPow(_trm.Pow);
                }

                if (equal == -1)
                {
                    valTrm.InverseSign();
                }

                valTrm.m_PowGetSigned = _trm.m_PowGetSigned;

                // A term that is itself a power is set again as its base's power; otherwise it is
                // swapped in its parent. A term with neither is left unchanged.
                if (_trm.IsPow())
                {
                    _trm.PowRoot.SetPow(valTrm);
                }
                else if (_trm.Parent !=null)
                {
                    _trm.m_Parent.ReplaceTerme(_trm, valTrm);
                }
            }
        }
    }
}
