/*
 * Simplifies equations held as trees of terms by applying rewrite rules to them, mutating the tree
 * in place. SimplifyEquation runs SimplifyTerm on both members until a full pass changes nothing,
 * then gives any empty member a zero. The list-based SimplifyTerm gathers the term with its
 * sub-terms and sub-groups, simplifies exponent subtrees recursively, then hands every gathered
 * group to every rule delegate in order, logging each rule that reports a change. The bool
 * overload builds the default rule list, whose order decides which rewrite wins when several
 * apply. Rules share no fields; they communicate only through the parent/child links of the tree
 * they rewrite.
 */
using TALRETRA.Math.Equation;
using TALRETRA.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using static TALRETRA.Math.Equation.MthEquation;

namespace TALRETRA.Math.Equation
{
    /// <summary>
    /// Static container of rewrite rules; every rule takes one group, rewrites it or its neighbours
    /// through Parent, ReplaceTerme, RemoveTerme and AddTerme_LL, and returns true when it reports
    /// a change.
    /// </summary>
    public class MthEquationSimplifier
    {
        #region Simplifier Equation

        /// <summary>
        /// Simplifie  une Equation
        /// </summary>
        /// <param name="_eqt"></param>
        /// <param name="_dev"></param>
        /// <returns></returns>
        public static bool SimplifyEquation(MthEquation _eqt, bool _dev = false)
        {
            // Accumulates across passes so the caller learns whether any pass changed the
            // equation, while simplify only reflects the current pass.
            bool hasBeenSimplified = false;
            bool simplify = false;
            do
            {
                simplify = false;

                // The non-short-circuit |= means the right member is still simplified in a pass
                // where the left one already changed.
                simplify |= SimplifyTerm(_eqt.LeftMember, _dev);
                simplify |= SimplifyTerm(_eqt.RightMember, _dev);

                if (simplify)
                {
                    hasBeenSimplified = true;
                }
            } while (simplify);

            // Rules such as SimplifyKill0_LL can remove every term of a member; a zero is added so
            // each side holds at least one term afterwards.
            if (_eqt.LeftMember.LTerm.Count == 0)
            {
                _eqt.LeftMember.AddTerme(new MthTermeNum(0f));
            }

            if (_eqt.RightMember.LTerm.Count == 0)
            {
                _eqt.RightMember.AddTerme(new MthTermeNum(0f));
            }

            // The zero padding above is not counted, so the result is true only if some rule pass
            // changed a member.
            return hasBeenSimplified;
        }

        #region SimplifyTerm
        /// <summary>
        /// Fixed-point loop applying the given rules to _trm and all its sub-groups; returns true
        /// if any pass produced a visible change.
        /// </summary>
        public static bool SimplifyTerm(MthTermeBase _trm, List<SimplifyDel> _simplifyFunc)
        {
            bool hasBeenSimplified = false;

            bool simplify = false;

            // LTermes collects every term so exponents can be reached, LGp only the groups the
            // rules are applied to.
            List<MthTermeBase> LTermes = new List<MthTermeBase>();
            List<MthTermeGpBase> LGp = new List<MthTermeGpBase>();
            do
            {
                // Text of the term before the pass, compared with the text after it to decide
                // whether the pass really changed anything.
                string strBefor = _trm.Print();
                simplify = false;
                // Both lists are rebuilt on each pass because rules replace and remove nodes, so
                // references gathered earlier may no longer be in the tree.
                LGp.Clear(); LTermes.Clear();

                // The starting term is itself a candidate for the rules only when it is a group
                // that still has terms.
                if (_trm is MthTermeGpBase)
                {
                    MthTermeGpBase _gpBase = _trm as MthTermeGpBase;
                    if (_gpBase.LTerm.Count > 0) { LGp.Add(_gpBase); }
                }

                //ajout du terme de départ et de ses sous termes, on les listes dans l'ordre décroissant de profondeur, plus le terme est profond moin il sera protégé
                LTermes.Add(_trm);
                MthTermesUtils.GetTermes(true, ref LTermes, _trm, false);
                MthTermesUtils.GetTermes(true, ref LGp, _trm, false);

                //Simplifer les sous groupement de _trm
                for (int i = 0; i < LTermes.Count; i++)
                {
                    // Exponents are simplified by a recursive call with the same rule list, which
                    // loops to its own fixed point before the group rules below run in this pass.
                    if (LTermes[i].Pow != null)
                    {
                        simplify |= SimplifyTerm(LTermes[i].Pow, _simplifyFunc);
                    }
                }

                //Simplification de type groupement
                for (int i = 0; i < LGp.Count; i++)
                {
                    // Every rule is tried on every collected group, in list order, so a group
                    // rewritten by one rule is seen by the rules after it in the same pass.
                    for (int j = 0; j < _simplifyFunc.Count; j++)
                    {
                        // When _trm is an exponent, the logged text starts from the term that owns
                        // the exponent so the log shows the expression it belongs to.
                        MthTermeBase _startTrm = _trm.IsPow() ? _trm.PowRoot : _trm;
                        // Captured before each rule only for the log message written when the rule
                        // reports a change.
                        string rootBefore = _startTrm.GetRoot().Print(-1);

                        bool s = _simplifyFunc[j](LGp[i]);
                        simplify |= s;
                        if (s)
                        {
                            // Log entry holds the rule's method name, then the whole expression
                            // before and after the rule, under the "Simplification" category.
                            TALRETRA.Utils.Logger.Log(_simplifyFunc[j].Method.Name + "\n" + rootBefore + "\n" + _startTrm.GetRoot().Print(-1), "Simplification");
                        }
                    }
                }

                string strAfter = _trm.Print(-1);
                // If the printed text is unchanged the pass counts as no change even when a rule
                // returned true, which ends the loop for rules that report success without
                // altering anything.
                if (strBefor == strAfter) { simplify = false; }
                if (simplify) { hasBeenSimplified = true; }
            }
            while (simplify);

            return hasBeenSimplified;
        }

        /// <summary>
        /// Convenience overload that turns the rule arguments into a list and runs the same
        /// fixed-point loop.
        /// </summary>
        public static bool SimplifyTerm(MthTermeBase _trm, params SimplifyDel[] _simplifyFunc)
        {
            return SimplifyTerm(_trm, new List<SimplifyDel>(_simplifyFunc));
        }

        /// <summary>
        /// Default rule set; the order below is the order each group sees the rules in every pass,
        /// and _dev appends expansion as the last rule.
        /// </summary>
        public static bool SimplifyTerm(MthTermeBase _trm, bool _dev = false)
        {
            List<SimplifyDel> simplifyFuncs = new List<SimplifyDel>();
            // Evaluates numeric powers first so later numeric rules see plain numbers.
            simplifyFuncs.Add(SimplifyNum);
            simplifyFuncs.Add(SimplifyKill0_LL);
            simplifyFuncs.Add(SimplifyKill1_LL);
            simplifyFuncs.Add(SimplifyEmptyGroup);
            simplifyFuncs.Add(SimplifySubtoAdd);
            simplifyFuncs.Add(SimplifyGroupInGroup);
            simplifyFuncs.Add(SimplifyEmptyPow);
            simplifyFuncs.Add(SimplifyPow0);
            simplifyFuncs.Add(SimplifyPow1);
            simplifyFuncs.Add(SimplifyNegativPow);

            simplifyFuncs.Add(SimplifyNAddSubN_LL);
            simplifyFuncs.Add(SimplifyNMultN_LL);

            simplifyFuncs.Add(SimplifyDivFirstFactor_LL);

            simplifyFuncs.Add(SimplifyNXAddSubNX_LL2);
            simplifyFuncs.Add(SimplifyNXMultNX_LL);

            //Mise en comumnaux                          
            simplifyFuncs.Add(SimplifyNDivN_LL);
            // SimplifyPow0 and SimplifyPow1 are listed a second time so they also run after
            // SimplifyNDivN_LL within the same pass.
            simplifyFuncs.Add(SimplifyPow0);
            simplifyFuncs.Add(SimplifyPow1);

            simplifyFuncs.Add(SimplifyNDivEmptyDeno);

            //Propriétés
            simplifyFuncs.Add(SimplifySameDeno);
            simplifyFuncs.Add(SimplifyCosinus);
            simplifyFuncs.Add(SimplifySinus);

            // Development is opt-in; without _dev expressions are only simplified, never expanded.
            if (_dev)
            {
                simplifyFuncs.Add(MthTermesUtils.Develop_LL);
            }

            return SimplifyTerm(_trm, simplifyFuncs);
        }
        #endregion

        #region ForSimplifyTerm

        /// <summary>
        /// Mutilplication en division
        /// </summary>
        /// <param name="_gpBase"></param>
        private static bool SimplifyMultInDiv(MthTermeGpBase _gpBase)
        {
            // A multiplication sitting directly in a division is dissolved: its factors are added
            // to the division and the multiplication group is removed.
            bool ReturnBolean = false;

            if (_gpBase.Parent != null && _gpBase is MthTermeGpMult && _gpBase.Parent is MthTermeGpDiv)
            {
                ReturnBolean = true;
                MthTermeGpDiv _gpDiv = _gpBase.Parent as MthTermeGpDiv;
                // Decides the side: factors go to the division with -1 when the multiplication
                // sits in the denominator and with 1 otherwise.
                bool IsDenominator = MthTermesUtils.IsDenominator(_gpBase);
                List<MthTermeBase> _LTerms = new List<MthTermeBase>();
                // The factors are copied first so the loop is not affected if adding a term to the
                // division detaches it from the multiplication.
                _LTerms.AddRange(_gpBase.m_LTerme);

                for (int i = 0; i < _LTerms.Count; i++)
                {
                    _gpDiv.AddTerme_LL(_LTerms[i], IsDenominator ? -1 : 1);
                }

                _gpDiv.RemoveTerme(_gpBase);
            }

            return ReturnBolean;
        }

        /// <summary>
        /// Folds sin of a lone numeric literal into a number using Mathf.Sin; the literal must
        /// carry no exponent and the sine group needs a parent to be replaced in.
        /// </summary>
        private static bool SimplifySinus(MthTermeGpBase _gpBase)
        {
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeSinus && _gpBase.m_LTerme.Count == 1 && _gpBase.m_LTerme[0] is MthTermeNum && _gpBase.m_LTerme[0].Pow == null && _gpBase.Parent != null)
            {
                ReturnBoolean = true;
                MthTermeNum newValue = new MthTermeNum(Mathf.Sin(((MthTermeNum)_gpBase.m_LTerme[0]).NumSignedValue));

                // An exponent on the sine group moves to the new number with m_PowGetSigned set,
                // so SimplifyNum raises the signed value: sin(-1)^2 gives about 0.708, not -0.708.
                if (_gpBase.Pow != null)
                {
                    newValue.SetPow(_gpBase.Pow);
                    newValue.m_PowGetSigned = true;
                }

                _gpBase.Parent.ReplaceTerme(_gpBase, newValue);
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Same folding as SimplifySinus but with Mathf.Cos; for example cos(0) becomes 1 with any
        /// exponent of the group carried over signed.
        /// </summary>
        private static bool SimplifyCosinus(MthTermeGpBase _gpBase)
        {
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeCosinus && _gpBase.m_LTerme.Count == 1 && _gpBase.m_LTerme[0] is MthTermeNum && _gpBase.m_LTerme[0].Pow == null && _gpBase.Parent != null)
            {
                ReturnBoolean = true;
                MthTermeNum newValue = new MthTermeNum(Mathf.Cos(((MthTermeNum)_gpBase.m_LTerme[0]).NumSignedValue));
                if (_gpBase.Pow != null)
                {
                    newValue.SetPow(_gpBase.Pow);
                    newValue.m_PowGetSigned = true;
                }

                _gpBase.Parent.ReplaceTerme(_gpBase, newValue);
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Ajout et Sustraction en division
        /// </summary>
        /// <param name="_gpBase"></param>
        private static bool SimplifyADDSubInDiv(MthTermeGpBase _gpBase)
        {
            // Splits a sum or difference that is the only term on the numerator side of a division
            // into separate divisions: (a + b)/d becomes a/d + b/d.
            bool ReturnBolean = false;

            if (_gpBase.Parent != null)
            {
                if (_gpBase is MthTermeGpAdd || _gpBase is MthTermeGpSub)
                {
                    // Requires a grandparent to hold the new addition, no sibling terms next to
                    // the group, and the group not being in the denominator.
                    if (_gpBase.Parent is MthTermeGpDiv && _gpBase.Parent.Parent != null && _gpBase.Parent.GetBrother(_gpBase).Count == 0 && !MthTermesUtils.IsDenominator(_gpBase))
                    {
                        ReturnBolean = true;
                        MthTermeGpDiv _gpDiv = _gpBase.Parent as MthTermeGpDiv;
                        MthTermeGpBase _newParent = _gpBase.Parent.Parent;
                        MthTermeGpAdd _newAdd = new MthTermeGpAdd();
                        // The whole division is swapped for the new addition before the pieces are
                        // built, so the old division is detached from the tree.
                        _newParent.ReplaceTerme(_gpDiv, _newAdd);

                        for (int i = 0; i < _gpBase.LTerm.Count; i++)
                        {
                            // Each piece gets clones of its term and of the denominator, so pieces
                            // share no nodes with each other or with the old division.
                            MthTermeGpDiv _newGpDiv = new MthTermeGpDiv(MthTermesUtils.Clone_LL(_gpBase.m_LTerme[i]), MthTermesUtils.Clone_LL(_gpDiv.Denominator));
                            // For a difference every term after the first gets an extra -1 factor,
                            // so (x - 2)/3 becomes x/3 + (2 times -1)/3.
                            if (_gpBase is MthTermeGpSub && i > 0)
                            {
                                _newGpDiv.AddTerme_LL(new MthTermeNum(-1), 1);
                            }
                            _newAdd.AddTerme(_newGpDiv);
                        }
                        _gpDiv.RemoveTerme(_gpBase);
                        _gpBase.m_LTerme.Clear();
                    }
                }
            }

            return ReturnBolean;
        }

        /// <summary>
        /// Division en Multiplication
        /// </summary>
        /// <param name="_gpBase"></param>
        private static bool SimplifyDivInMult(MthTermeGpBase _gpBase)
        {
            // A division sitting inside a multiplication takes in the other factors of that
            // multiplication.
            bool ReturnBolean = false;

            if (_gpBase.Parent != null && _gpBase is MthTermeGpDiv && _gpBase.Parent is MthTermeGpMult)
            {
                ReturnBolean = true;
                MthTermeGpMult _gpMult = _gpBase.Parent as MthTermeGpMult;
                List<MthTermeBase> _LTermes = new List<MthTermeBase>();
                // Collects the multiplication's terms and drops the division itself so it is not
                // added to its own numerator.
                MthTermesUtils.GetTermes(false, ref _LTermes, _gpMult, false);
                _LTermes.Remove(_gpBase);

                for (int i = 0; i < _LTermes.Count; i++)
                {
                    // Each other factor is passed with 1, the value the division helpers in this
                    // file use for the numerator side.
                    _gpBase.AddTerme_LL(_LTermes[i], 1);
                }
            }

            return ReturnBolean;
        }

        /// <summary>
        ///  Division en division
        /// </summary>
        /// <param name="_gpBase"></param>
        private static bool SimplifyDivInDiv(MthTermeGpBase _gpBase)
        {
            // Flattens a division nested in another division; a / (b / c) becomes (a times c) / b.
            bool ReturnBoolean = false;

            if (_gpBase.Parent != null && _gpBase is MthTermeGpDiv && _gpBase.Parent is MthTermeGpDiv)
            {
                ReturnBoolean = true;
                MthTermeGpDiv _gpDiv = _gpBase as MthTermeGpDiv;
                MthTermeGpDiv _gpDivParent = _gpBase.Parent as MthTermeGpDiv;
                List<MthTermeBase> _LNumTerme = new List<MthTermeBase>();
                _LNumTerme.AddRange(_gpDiv.Numerator.m_LTerme);
                List<MthTermeBase> _LDenTerme = new List<MthTermeBase>();
                _LDenTerme.AddRange(_gpDiv.Denominator.m_LTerme);

                // Side of the inner division within the outer one; it decides where the inner
                // numerator and denominator land.
                bool _InDenominator = MthTermesUtils.IsDenominator(_gpDiv);

                // Inner numerator terms go to the same side the inner division sat on: numerator
                // side (1) normally, denominator side (-1) when it sat in the denominator.
                for (int i = 0; i < _LNumTerme.Count; i++)
                {
                    _gpDivParent.AddTerme_LL(_LNumTerme[i], _InDenominator ? -1 : 1);
                }

                // Inner denominator terms go to the opposite side, which is how dividing by a
                // fraction turns into multiplying by its reciprocal.
                for (int i = 0; i < _LDenTerme.Count; i++)
                {
                    _gpDivParent.AddTerme_LL(_LDenTerme[i], _InDenominator ? 1 : -1);
                }

                _gpDivParent.RemoveTerme(_gpDiv);
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Merges a group into a parent of the same type, such as (a + (b + c)) into (a + b + c),
        /// then removes the inner group.
        /// </summary>
        private static bool SimplifyGroupInGroup_LL(MthTermeGpBase _gpBase)
        {
            bool ReturnBoolean = false;

            if (_gpBase.Parent != null && _gpBase.GetType() == _gpBase.Parent.GetType())
            {
                ReturnBoolean = true;
                int _index = _gpBase.Index;
                List<MthTermeBase> _LTermes = _gpBase.LTerm;
                // Terms are handed over last-first at the same index, so if that index is an
                // insertion position they end up in their original order at the group's old place.
                for (int i = _LTermes.Count - 1; i >= 0; i--)
                {
                    _gpBase.Parent.AddTerme_LL(_LTermes[i], _index);
                }
                _gpBase.Parent.RemoveTerme(_gpBase);
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Groupement inutil
        /// </summary>
        public static bool SimplifyGroupInGroup(MthTermeGpBase _gpBase)
        {
            // Dispatches the grouping rules: same-type nesting is flattened, otherwise the group
            // is moved into an enclosing division or multiplication.
            bool ReturnBoolean = false;

            int miLimite = 0;
            // Additions are flattened when the parent's Depth is at least 0, other group types
            // only when it is at least 1.
            if (_gpBase is MthTermeGpAdd) { miLimite = -1; } 

            // A group carrying an exponent is left alone, since flattening it would drop the
            // exponent.
            if (_gpBase.Pow != null)
            {
                return false;
            }

            if (_gpBase.Parent != null && _gpBase.Pow != null)
            {
                return false;
            }

            if (_gpBase.Parent != null && _gpBase.GetType() == _gpBase.Parent.GetType() && _gpBase.Parent.Depth > miLimite)
            {
                if (_gpBase is MthTermeGpDiv)
                {
                    //Division en divison
                    ReturnBoolean = SimplifyDivInDiv(_gpBase);
                }
                else
                {
                    //Pour les autres 
                    ReturnBoolean = SimplifyGroupInGroup_LL(_gpBase);
                }
            }
            else if (_gpBase is MthTermeGpMult)
            {
                ReturnBoolean |= SimplifyMultInDiv(_gpBase);
            }
            else if (_gpBase is MthTermeGpDiv)
            {
                ReturnBoolean |= SimplifyDivInMult(_gpBase);
            }
            else if (_gpBase is MthTermeGpAdd || _gpBase is MthTermeGpSub)
            {
                ReturnBoolean |= SimplifyADDSubInDiv(_gpBase);
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Pow negatif en division
        /// </summary>
        public static bool SimplifyNegativPow(MthTermeGpBase _gpBase)
        {
            // Rewrites each term of the group with a negative exponent as a division: x^-2 becomes
            // 1 / x^2.
            bool ReturnBoolean = false;
            List<MthTermeBase> _LPow = new List<MthTermeBase>();
            MthTermesUtils.GetTermes(false, ref _LPow, _gpBase, false);
            for (int i = 0; i < _LPow.Count; i++)
            {
                if (_LPow[i].Pow != null && MthTermesUtils.ComputeSign(_LPow[i].Pow) == -1)
                {
                    ReturnBoolean = true;

                    // A clone is modified so the exponent sign flip does not touch the term still
                    // in the tree until ReplaceTerme swaps it out.
                    MthTermeBase _newPow = MthTermesUtils.Clone_LL(_LPow[i]);
                    _newPow.Pow.InverseSign();
                    _gpBase.ReplaceTerme(_LPow[i], new MthTermeGpDiv(new MthTermeNum(1), _newPow));
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Replaces a term whose exponent is the number 0 by 1 carrying the term's sign, so -x^0
        /// becomes -1.
        /// </summary>
        public static bool SimplifyPow0(MthTermeGpBase _gpBase)
        {
            bool ReturnBoolean = false;

            List<MthTermeBase> _LPow = new List<MthTermeBase>();
            MthTermesUtils.GetTermes(false, ref _LPow, _gpBase, false);

            for (int i = 0; i < _LPow.Count; i++)
            {
                if (_LPow[i].Pow != null && _LPow[i].Pow is MthTermeNum && ((MthTermeNum)_LPow[i].Pow).NumValue == 0)
                {
                    ReturnBoolean = true;

                    int _sign = MthTermesUtils.ComputeSign(_LPow[i]);
                    // A sign of 0 from ComputeSign is treated as positive, so the replacement is
                    // never the number 0.
                    _sign = _sign == 0 ? 1 : _sign;

                    _gpBase.ReplaceTerme(_LPow[i], new MthTermeNum(1 * _sign));
                }
            }
            return ReturnBoolean;
        }

        /// <summary>
        /// Pow de 1 detruit
        /// </summary>
        public static bool SimplifyPow1(MthTermeGpBase _gpBase)
        {
            // Drops an exponent whose signed value is exactly 1; an exponent of -1 is not touched
            // here and is handled by SimplifyNegativPow.
            bool ReturnBoolean = false;

            List<MthTermeBase> _LPow = new List<MthTermeBase>();
            MthTermesUtils.GetTermes(false, ref _LPow, _gpBase, false);

            for (int i = 0; i < _LPow.Count; i++)
            {
                if (_LPow[i].Pow != null && _LPow[i].Pow is MthTermeNum && ((MthTermeNum)_LPow[i].Pow).NumSignedValue == 1)
                {
                    ReturnBoolean = true;
                    // The field is cleared directly instead of through SetPow, leaving the base
                    // term where it is.
                    _LPow[i].m_Pow = null;
                }
            }
            return ReturnBoolean;
        }

        /// <summary>
        /// suppression de la pow quand elle est vide
        /// </summary>
        public static bool SimplifyEmptyPow(MthTermeGpBase _gpBase)
        {
            // Tidies a group that is itself an exponent: with no terms the owner gets exponent 0,
            // with one term that term becomes the exponent directly.
            bool ReturnBoolean = false;

            if (_gpBase.IsPow())
            {
                ReturnBoolean = _gpBase.LTerm.Count <= 1;
                if (_gpBase.LTerm.Count == 0)
                {
                    // Setting exponent 0 lets SimplifyPow0 turn the owner into plus or minus 1
                    // later, so x^() ends as 1.
                    _gpBase.PowRoot.SetPow(new MthTermeNum(0));
                }
                else if (_gpBase.LTerm.Count == 1)
                {
                    _gpBase.PowRoot.SetPow(_gpBase.LTerm[0]);
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Supression des termes VIDE.
        /// </summary>
        public static bool SimplifyEmptyGroup(MthTermeGpBase _gpBase)
        {
            // Removes a group with no terms, or replaces a group with one term by that term; the
            // group needs a parent whose Depth is at least 0.
            bool ReturnBoolean = false;

            if (_gpBase.Parent != null && _gpBase.Parent.Depth > -1 && _gpBase.IsEmpty())
            {
                // Only groups with zero or one term are rewritten; the result is false for larger
                // groups even when IsEmpty() holds.
                ReturnBoolean = _gpBase.LTerm.Count <= 1;

                if (_gpBase.LTerm.Count == 0)
                {
                    _gpBase.Parent.RemoveTerme(_gpBase);
                }
                else if (_gpBase.LTerm.Count == 1)
                {
                    //Un terme a la puissance que l'on essai de suprimer
                    if (_gpBase.Pow != null)
                    {
                        // The group's exponent is multiplied into the inner term's exponent, or
                        // into 1 when it has none, so (x^2)^3 becomes x^(3 times 2).
                        MthTermeGpMult _mult = new MthTermeGpMult(
                            _gpBase.Pow,
                            _gpBase.LTerm[0].Pow != null ? _gpBase.LTerm[0].Pow : new MthTermeNum(1)
                            );

                        _gpBase.LTerm[0].SetPow(_mult);
                        // The group's own exponent is cleared so it is not applied a second time
                        // once the inner term takes the group's place.
                        _gpBase.m_Pow = null;
                    }
                    _gpBase.Parent.ReplaceTerme(_gpBase, _gpBase.LTerm[0]);
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Typed entry point for additions; shares the logic of SimplifyNAddSubN_LL.
        /// </summary>
        public static bool SimplifyNAddN_LL(MthTermeGpAdd _gpAdd)
        {
            return SimplifyNAddSubN_LL(_gpAdd);
        }

        /// <summary>
        /// Typed entry point for differences; shares the logic of SimplifyNAddSubN_LL.
        /// </summary>
        public static bool SimplifyNSubN_LL(MthTermeGpSub _gpSub)
        {
            return SimplifyNAddSubN_LL(_gpSub);
        }

        /// <summary>
        /// Evaluates numeric literals raised to numeric exponents; exponent 0 is skipped here and
        /// left to SimplifyPow0.
        /// </summary>
        public static bool SimplifyNum(MthTermeGpBase _gpBase)
        {
            bool ReturnBoolean = false;

            List<MthTermeNum> _LTerms = new List<MthTermeNum>();
            MthTermesUtils.GetTermes(false, ref _LTerms, _gpBase, false);
            // Keeps only numbers whose exponent exists and is itself a number.
            _LTerms.RemoveAll(t => t.Pow == null);
            _LTerms.RemoveAll(t => !(t.Pow is MthTermeNum));

            for (int i = 0; i < _LTerms.Count; i++)
            {
                float value = _LTerms[i].NumSignedValue;
                float valuePow = ((MthTermeNum)_LTerms[i].Pow).NumSignedValue;

                if (valuePow != 0)
                {
                    ReturnBoolean = true;

                    if (valuePow > 0)
                    {
                        _LTerms[i].m_Pow = null;
                        // With m_PowGetSigned false the sign stays outside the power, so -2^2
                        // gives -4; with it true the signed value is raised, so (-2)^2 gives 4.
                        if (_LTerms[i].m_PowGetSigned == false)
                        {
                            float sign = Mathf.Sign(value);
                            float val = Mathf.Abs(value);
                            _LTerms[i].SetValue(Mathf.Pow(val, valuePow) * sign);
                        }
                        else
                        {
                            _LTerms[i].SetValue(Mathf.Pow(value, valuePow));
                        }

                    }
                    else
                    {
                        // A negative exponent becomes one over the positive power: 2^-3 becomes 1
                        // / 8.
                        MthTermeGpDiv div = new MthTermeGpDiv(new MthTermeNum(1), new MthTermeNum(Mathf.Pow(value, Mathf.Abs(valuePow))));
                        _gpBase.ReplaceTerme(_LTerms[i], div);
                    }
                }

            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Merges the exponent-free numbers of an addition or difference into one number: additions
        /// sum the signed values, differences subtract the later ones from the first.
        /// </summary>
        public static bool SimplifyNAddSubN_LL(MthTermeGpBase _gpBase)
        {
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeGpAdd || _gpBase is MthTermeGpSub)
            {
                List<MthTermeNum> _LNums = new List<MthTermeNum>();
                MthTermesUtils.GetTermes(false, ref _LNums, _gpBase, false);

                //on link tout les termes n'ayant pas de pow
                _LNums.RemoveAll(t => t.Pow != null);

                // Needs at least two such numbers; for a difference holding 10, 3 and 2 the result
                // is 10 - 3 - 2 = 5.
                if (_LNums.Count > 1)
                {
                    ReturnBoolean = true;

                    //un float qui référence le premier terme de _LNums
                    float value = _LNums[0].NumSignedValue;
                    _gpBase.RemoveTerme(_LNums[0]);

                    int _index = _LNums[0].Index;

                    //l'accumulation de tout les termes de _LNums
                    for (int i = 1; i < _LNums.Count; i++)
                    {
                        if (_gpBase is MthTermeGpAdd)
                        {
                            value += _LNums[i].NumSignedValue;
                        }
                        else if (_gpBase is MthTermeGpSub)
                        {
                            value -= _LNums[i].NumSignedValue;
                        }

                        // Tracks the smallest index among the merged numbers; the merged value is
                        // added back at one past it.
                        _index = Mathf.Min(_index, _LNums[i].Index);
                        _gpBase.RemoveTerme(_LNums[i]);
                    }

                    _gpBase.AddTerme_LL(new MthTermeNum(value), _index + 1);
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Regroupe les termes semblables d'une addition ou d'une soustraction
        /// </summary>              
        public static bool SimplifyNXAddSubNX_LL2(MthTermeGpBase _gpBase)
        {
            // Collects like terms of an addition or difference: 2x + 3x becomes 5 times x, with
            // the common exponent kept on x.
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeGpAdd || _gpBase is MthTermeGpSub)
            {
                List<MthTermeBase> _LTerms = new List<MthTermeBase>();
                MthTermesUtils.GetTermes(false, ref _LTerms, _gpBase, false, typeof(MthTermeGpMult), typeof(MthTermeGpDiv), typeof(MthTermeStr));

                for (int i = 0; i < _LTerms.Count; i++)
                {
                    MthTermeBase _trm_0 = _LTerms[i];
                    MthTermeBase _newTrm_0 = MthTermesUtils.Clone_LL(_LTerms[i]);
                    MthTermeBase _noPow_0;
                    float _absFloat_0 = 0;
                    // AbsoluteValue splits a cloned term into its non-numeric part and a numeric
                    // factor; the clone keeps the original term untouched.
                    MthTermesUtils.AbsoluteValue(_newTrm_0, out _noPow_0, out _absFloat_0);

                    bool _has_1_Simplification = false;
                    float _absFloat = _absFloat_0;

                    for (int j = 0; j < _LTerms.Count; j++)
                    {
                        MthTermeBase _trm_1 = _LTerms[j];
                        MthTermeBase _newTrm_1 = MthTermesUtils.Clone_LL(_LTerms[j]);
                        MthTermeBase _noPow_1;
                        float _absFloat_1 = 0;
                        MthTermesUtils.AbsoluteValue(_newTrm_1, out _noPow_1, out _absFloat_1);

                        // Two distinct terms match when their non-numeric parts are not empty,
                        // print the same when sorted, and their exponents print the same; pure
                        // numbers are left to SimplifyNAddSubN_LL.
                        if (_trm_0 != _trm_1 && _noPow_0.Print() != "" && _noPow_1.Print() != "" && _noPow_0.SortedPrint(0, true) == _noPow_1.SortedPrint(0, true)
                            & MthTermesUtils.GetPow(_newTrm_0).SortedPrint(-1, true) == MthTermesUtils.GetPow(_newTrm_1).SortedPrint(-1, true))
                        {
                            ReturnBoolean = true;
                            _has_1_Simplification = true;
                            // The matched term leaves both the working list and the tree, and j
                            // steps back so the next entry, now at j, is not skipped.
                            _LTerms.RemoveAt(j);
                            _gpBase.RemoveTerme(_trm_1);
                            j--;

                            // For a difference the matched factor is subtracted, so 2x - 3x gives
                            // a factor of -1.
                            if (_gpBase is MthTermeGpAdd)
                            {
                                _absFloat += _absFloat_1;
                            }
                            else
                            {
                                _absFloat -= _absFloat_1;
                            }
                        }
                    }

                    if (_has_1_Simplification)
                    {
                        // The merged term is rebuilt from a clone of the common part with the
                        // shared exponent and the combined factor, then takes the first term's
                        // place.
                        MthTermeBase _newTrm = MthTermesUtils.Clone_LL(_noPow_0);
                        _newTrm.SetPow(MthTermesUtils.GetPow(_newTrm_0));
                        MthTermeGpMult _newMult = new MthTermeGpMult(new MthTermeNum(_absFloat), _newTrm);
                        _gpBase.ReplaceTerme(_trm_0, _newMult);
                    }
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Multiplies equal bases by adding exponents: x times x^2 gets the exponent (GetPow of x)
        /// + 2 and the second factor is removed.
        /// </summary>
        public static bool SimplifyNXMultNX_LL(MthTermeGpBase _gpBase)
        {
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeGpMult)
            {
                List<MthTermeBase> _LTerms = new List<MthTermeBase>();
                MthTermesUtils.GetTermes(false, ref _LTerms, _gpBase, false, typeof(MthTermeGpMult), typeof(MthTermeGpDiv), typeof(MthTermeStr));
                // Numbers are excluded so numeric factors are left to SimplifyNMultN_LL.
                _LTerms.RemoveAll(Trm => Trm is MthTermeNum);

                for (int i = 0; i < _LTerms.Count; i++)
                {
                    MthTermeBase _trm_0 = _LTerms[i];
                    MthTermeBase _noPow_0;
                    float _absFloat_0 = 0;
                    MthTermesUtils.AbsoluteValue(_trm_0, out _noPow_0, out _absFloat_0);

                    for (int j = 0; j < _LTerms.Count; j++)
                    {
                        MthTermeBase _trm_1 = _LTerms[j];
                        MthTermeBase _noPow_1;
                        float _absFloat_1 = 0;
                        MthTermesUtils.AbsoluteValue(_trm_1, out _noPow_1, out _absFloat_1);

                        // Bases match when their sorted prints without exponents are equal.
                        if (_trm_0 != _trm_1 && _noPow_0.SortedPrint(0, false) == _noPow_1.SortedPrint(0, false))
                        {
                            MthTermeBase _pow_0 = MthTermesUtils.GetPow(_trm_0);
                            MthTermeBase _pow_1 = MthTermesUtils.GetPow(_trm_1);

                            _trm_0.SetPow(new MthTermeGpAdd(_pow_0, _pow_1));

                            ReturnBoolean = true;
                            _LTerms.RemoveAt(j);
                            _gpBase.RemoveTerme(_trm_1);
                            j--;

                            int sign0 = MthTermesUtils.ComputeSign(_trm_0);
                            int sign1 = MthTermesUtils.ComputeSign(_trm_1);

                            // The merged factor is negative when the two signs differed and
                            // positive otherwise.
                            if (sign0 != sign1)
                            {
                                _trm_0.SetSign(MthSign.NEGATIV);
                            }
                            else
                            {
                                _trm_0.SetSign(MthSign.POSITIV);
                            }
                        }
                    }
                }
            }
            else if (_gpBase is MthTermeGpDiv)
            {
                // For a division the rule is applied separately to numerator and denominator, then
                // MAJFromNumDeno is called after any change, as the other division rules here do.
                MthTermeGpDiv _gpDiv = _gpBase as MthTermeGpDiv;

                ReturnBoolean = SimplifyNXMultNX_LL(_gpDiv.Numerator);
                ReturnBoolean |= SimplifyNXMultNX_LL(_gpDiv.Denominator);

                if (ReturnBoolean)
                {
                    _gpDiv.MAJFromNumDeno();
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Mutiplication des terme numériques, ON FOUS PAS DE POW
        /// </summary>      
        public static bool SimplifyNMultN_LL(MthTermeGpBase _gpBase)
        {
            // Replaces the exponent-free numbers of a multiplication by their product: 2 times x
            // times 3 becomes 6 times x.
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeGpMult)
            {
                List<MthTermeNum> _LTerms = new List<MthTermeNum>();
                MthTermesUtils.GetTermes(false, ref _LTerms, _gpBase, false);
                _LTerms.RemoveAll(t => t.Pow != null);

                if (_LTerms.Count > 1)
                {
                    ReturnBoolean = true;
                    float _value = _LTerms[0].NumSignedValue;

                    for (int i = 1; i < _LTerms.Count; i++)
                    {
                        _value = _value * _LTerms[i].NumSignedValue;
                        // Every number after the first is removed; the first is replaced by the
                        // product so the result sits at its position.
                        _gpBase.RemoveTerme(_LTerms[i]);
                    }

                    _gpBase.ReplaceTerme(_LTerms[0], new MthTermeNum(_value));
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Simplification des division par le numérateur et le dénomiteur
        /// </summary>
        /// <param name="_gpBase"></param>
        public static bool SimplifyDivFirstFactor_LL(MthTermeGpBase _gpBase)
        {
            // Runs SimplifyMultFirstFactor_LL on both sides of a division, so equal factors can
            // then be cancelled by SimplifyNDivN_LL.
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeGpDiv)
            {
                MthTermeGpDiv _gpDiv = _gpBase as MthTermeGpDiv;

                ReturnBoolean = SimplifyMultFirstFactor_LL(_gpDiv.Numerator);
                ReturnBoolean |= SimplifyMultFirstFactor_LL(_gpDiv.Denominator);

                if (ReturnBoolean)
                {
                    _gpDiv.MAJFromNumDeno();
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Simplification des multiplications les premier facteurs
        /// </summary>
        public static bool SimplifyMultFirstFactor_LL(MthTermeGpBase _gpBase)
        {
            // Replaces each number in a multiplication by the factors FirstFactor returns when
            // there is more than one, placed at consecutive positions from the number's old index.
            bool ReturnBoolean = false;

            if (_gpBase is MthTermeGpMult)
            {
                List<MthTermeNum> _LNum = new List<MthTermeNum>(10);
                MthTermesUtils.GetTermes(false, ref _LNum, _gpBase, false);
                for (int i = 0; i < _LNum.Count; i++)
                {
                    List<MthTermeNum> _LFirstFactor = MthTermesUtils.FirstFactor(_LNum[i]);

                    if (_LFirstFactor.Count > 1)
                    {
                        ReturnBoolean = true;

                        int index = _LNum[i].Index;
                        _gpBase.RemoveTerme(_LNum[i]);

                        for (int j = 0; j < _LFirstFactor.Count; j++)
                        {
                            _gpBase.AddTerme_LL(_LFirstFactor[j], index + j);
                        }
                    }
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Mupltiplication par 1 supprimé
        /// </summary>
        public static bool SimplifyKill1_LL(MthTermeGpBase _gpBase)
        {
            // The || stops after the first helper that reports a change; since one needs a
            // multiplication and the other a division, at most one can apply.
            return SimplifyKill1Mult_LL(_gpBase) || SimplifyKill1Div_LL(_gpBase);
        }

        private static bool SimplifyKill1Mult_LL(MthTermeGpBase _gpBase)
        {
            bool _returnBool = false;

            // Only multiplications with more than one term are touched, so a lone factor is never
            // removed.
            if (_gpBase is MthTermeGpMult && _gpBase.LTerm.Count > 1)
            {
                MthTermeGpMult _GpMult = _gpBase as MthTermeGpMult;
                List<MthTermeNum> _LNum = new List<MthTermeNum>();
                MthTermesUtils.GetTermes(false, ref _LNum, _GpMult, false);
                // Keeps numbers with NumValue 1 and no exponent; NumValue is tested rather than
                // NumSignedValue.
                _LNum.RemoveAll(t => t.NumValue != 1);
                _LNum.RemoveAll(t => t.Pow != null);

                int sign = MthTermesUtils.SignGpMult(_GpMult);

                // Ones are removed only if something else remains, so a product of ones keeps its
                // terms.
                if (_LNum.Count > 0 && _LNum.Count != _gpBase.LTerm.Count)
                {
                    MthTermeGpBase _parent = _LNum[0].Parent;
                    _returnBool = true;
                    for (int i = 0; i < _LNum.Count; i++)
                    {
                        _parent.RemoveTerme(_LNum[i]);
                    }

                    // If removing the ones changed what SignGpMult reports for the product, the
                    // parent's sign is inverted to restore the product's sign.
                    if (sign != MthTermesUtils.SignGpMult(_GpMult))
                    {
                        _parent.InverseSign();
                    }
                }

            }

            return _returnBool;
        }

        private static bool SimplifyKill1Div_LL(MthTermeGpBase _gpBase)
        {
            // Removes factors of 1 inside the numerator and denominator of a division, each only
            // when that side has more than one term.
            bool _returnBool = false;

            if (_gpBase is MthTermeGpDiv)
            {
                MthTermeGpDiv _gpDiv = _gpBase as MthTermeGpDiv;

                if (_gpDiv.Numerator.LTerm.Count > 1)
                {
                    _returnBool |= SimplifyKill1Mult_LL(_gpDiv.Numerator);
                }

                if (_gpDiv.Denominator.LTerm.Count > 1)
                {
                    _returnBool |= SimplifyKill1Mult_LL(_gpDiv.Denominator);
                }
            }

            return _returnBool;
        }

        //Dois t'on supprimer le 0 ?
        private static bool ZeroIsAloneInAdd(MthTermeGpBase _gpBase)
        {
            // True when the group's only term is the number 0, or an addition that in turn holds
            // only a zero, at any nesting depth.
            if (_gpBase.LTerm.Count != 1)
            {
                return false;
            }

            //Si c'est un nombre et égal a 0
            if (_gpBase.LTerm[0] is MthTermeNum)
            {
                return (_gpBase.LTerm[0] as MthTermeNum).NumValue == 0;
            }
            //Si c'est un groupement et qu'il ne contient qu'un terme compris dans ces condition
            else if (_gpBase.LTerm[0] is MthTermeGpAdd)
            {
                return ZeroIsAloneInAdd(_gpBase.LTerm[0] as MthTermeGpAdd);
            }

            return false;
        }

        /// <summary>
        /// Suprission du 0 quand elle est détructrice de valeur
        /// </summary>        
        public static bool SimplifyKill0_LL(MthTermeGpBase _gpBase)
        {
            // Removes zeros that add nothing to a sum, and whole products or quotients that
            // contain a zero factor.
            bool ReturnBoolean = false;

            List<MthTermeNum> _LNum = new List<MthTermeNum>();
            MthTermesUtils.GetTermes(false, ref _LNum, _gpBase, false);
            _LNum.RemoveAll(c => c.NumValue != 0);

            // The result is true as soon as a zero is found, before knowing whether any of them
            // can be removed.
            ReturnBoolean = _LNum.Count > 0;

            //On ne suprime pas les zero si il sont seul dans un groupement
            if (ReturnBoolean && ZeroIsAloneInAdd(_gpBase))
            {
                return false;
            }

            for (int i = 0; i < _LNum.Count; i++)
            {
                MthTermeGpBase _parent = _LNum[i].Parent;

                // In an addition or difference the zero term alone is removed.
                if (_parent is MthTermeGpAdd || _parent is MthTermeGpSub)
                {
                    _parent.RemoveTerme(_LNum[i]);
                }

                if (_parent is MthTermeGpMult || _parent is MthTermeGpDiv)
                {
                    MthTermeBase _rootOfNum = _LNum[i];

                    // In a product or quotient the zero makes the whole chain of enclosing
                    // multiplications and divisions worth zero, so the climb stops at the first
                    // ancestor of another type and that chain is removed.
                    while (_rootOfNum.Parent != null && (_rootOfNum.Parent is MthTermeGpMult || _rootOfNum.Parent is MthTermeGpDiv))
                    {
                        _rootOfNum = _rootOfNum.Parent;
                    }

                    if (_rootOfNum.Parent != null)
                    {
                        _rootOfNum.Parent.RemoveTerme(_rootOfNum);
                    }
                }
            }

            return ReturnBoolean;
        }

        /// <summary>
        /// Un / 1 devien un simple groupement
        /// </summary>        
        public static bool SimplifyNDivEmptyDeno(MthTermeGpBase _gpBase)
        {
            // Turns a division by 1, or by an empty denominator with a non-empty numerator, into a
            // multiplication of the numerator's terms.
            bool ReturnBoolean = false;
            if (_gpBase is MthTermeGpDiv)
            {
                MthTermeGpDiv _gpDiv = _gpBase as MthTermeGpDiv;

                if (_gpDiv.Denominator.m_LTerme.Count == 1 && _gpDiv.Denominator.m_LTerme[0] is MthTermeNum && ((MthTermeNum)_gpDiv.Denominator.m_LTerme[0]).NumValue == 1)
                {
                    ReturnBoolean = true;

                    // Dividing by -1 is handled by inverting the numerator's sign before the
                    // denominator is dropped.
                    if (_gpDiv.Denominator.m_LTerme[0].Sign == MthSign.NEGATIV)
                    {
                        _gpDiv.Numerator.InverseSign();
                    }
                }
                else if (_gpDiv.Denominator.m_LTerme.Count == 0 && _gpDiv.Numerator.m_LTerme.Count > 0)
                {
                    ReturnBoolean = true;
                }

                if (ReturnBoolean)
                {
                    MthTermeGpMult _newMult = new MthTermeGpMult(_gpDiv.Numerator.LTerm.ToArray());

                    // Without a parent the rule reports a change but has nowhere to put the new
                    // multiplication.
                    if (_gpDiv.Parent != null)
                    {
                        _gpDiv.Parent.ReplaceTerme(_gpDiv, _newMult);
                    }
                }
            }
            return ReturnBoolean;
        }

        /// <summary>
        /// Simplifier N/n en n-n puissance
        /// </summary>     
        public static bool SimplifyNDivN_LL(MthTermeGpBase _gpBase)
        {
            // Cancels equal terms between numerator and denominator by subtracting exponents: x^3
            // / x becomes x^(3 - 1).
            bool ReturnBoolean = false;
            if (_gpBase is MthTermeGpDiv)
            {
                MthTermeGpDiv _gpDiv = _gpBase as MthTermeGpDiv;

                for (int i = 0; i < _gpDiv.Numerator.LTerm.Count; i++)
                {
                    int _Limit = 0;
                    MthTermeBase _NTermes = _gpDiv.Numerator.LTerm[i];

                    if (_NTermes is MthTermeGpAdd || _NTermes is MthTermeGpSub)
                    {
                        _Limit = -1; //Sinon  je compare que la première puissance des termes d'une multiplication
                    }

                    // Prints are compared without exponents (Limit 0) for most terms, so x^3 and x
                    // match; sums and differences use Limit -1.
                    string TNIfy = _NTermes.SortedPrint(_Limit, false);

                    for (int j = 0; j < _gpDiv.Denominator.LTerm.Count; j++)
                    {
                        MthTermeBase _D_Terms = _gpDiv.Denominator.LTerm[j];
                        string _D_Ify = _D_Terms.SortedPrint(_Limit, false);
                        if (TNIfy == _D_Ify)
                        {
                            // The denominator term is removed and the numerator term gets exponent
                            // (its own exponent minus the denominator's), as GetPow reports them.
                            MthTermeGpSub subNewPow = new MthTermeGpSub(MthTermesUtils.GetPow(_NTermes), MthTermesUtils.GetPow(_D_Terms));
                            ReturnBoolean = true;
                            _gpDiv.RemoveTerme(_D_Terms);
                            _NTermes.SetPow(subNewPow);

                            int _signNum = MthTermesUtils.ComputeSign(_NTermes);
                            int _sigDen = MthTermesUtils.ComputeSign(_D_Terms);

                            // The result ends negative only when the signs differed: a positive
                            // numerator is flipped then, and a negative one is flipped when both
                            // were negative, so -x / -x gives a positive term.
                            if (_signNum != _sigDen)
                            {
                                if (_signNum == 1)
                                {
                                    _NTermes.InverseSign();
                                }
                            }
                            else if (_signNum == -1)
                            {
                                _NTermes.InverseSign();
                            }
                        }
                    }
                }
            }
            return ReturnBoolean;
        }

        /// <summary>
        /// Rewrites a difference as an addition with negated terms: a - b - c becomes a + (-b) +
        /// (-c).
        /// </summary>
        public static bool SimplifySubtoAdd(MthTermeGpBase _gpBase)
        {
            bool returnBool = false;
            if (_gpBase is MthTermeGpSub && _gpBase.LTerm.Count > 0)
            {
                // Only differences with a parent or used as an exponent are converted; the new
                // addition takes their place in the parent or as the owner's exponent.
                if (_gpBase.Parent != null || _gpBase.IsPow())
                {
                    returnBool = true;

                    MthTermeGpAdd _newAdd = new MthTermeGpAdd(_gpBase.LTerm.ToArray());
                    if (_gpBase.Pow != null)
                    {
                        // The difference's exponent moves to the new addition so the rewrite keeps
                        // the value of (a - b)^n.
                        _newAdd.SetPow(_gpBase.Pow);
                    }

                    //Inversion des signes a partir du premier terme (on bien _LTerm [1], pas _ [0])
                    for (int i = 1; i < _newAdd.LTerm.Count; i++)
                    {
                        _newAdd.LTerm[i].InverseSign();
                        // m_PowGetSigned is cleared on each negated term, so SimplifyNum keeps the
                        // new sign outside any numeric power.
                        _newAdd.LTerm[i].m_PowGetSigned = false;
                    }

                    if (_gpBase.IsPow())
                        _gpBase.PowRoot.SetPow(_newAdd);
                    else if (_gpBase.Parent != null)
                        _gpBase.Parent.ReplaceTerme(_gpBase, _newAdd);
                }
            }
            return returnBool;
        }

        /// <summary>
        /// Combines a fully numeric addition that contains a division into one fraction over a
        /// common denominator: 1/2 + 2/2 becomes (1 + 2) / 2.
        /// </summary>
        public static bool SimplifySameDeno(MthTermeGpBase _gpBase)
        {
            bool _return = false;

            if (_gpBase is MthTermeGpAdd)
            {
                if (MthTermesUtils.IsFullNumeric(_gpBase))
                {
                    List<MthTermeGpDiv> _LDiv = new List<MthTermeGpDiv>();
                    MthTermesUtils.GetTermes(false, ref _LDiv, _gpBase, false);

                    if (_LDiv.Count > 0)
                    {
                        _return = true;

                        #region initialisation
                        //Rendre les Div's communes
                        List<MthTermeNum> _LNum = new List<MthTermeNum>();
                        MthTermesUtils.GetTermes(false, ref _LNum, _gpBase, false);

                        // Every plain number becomes number over 1 so every term of the addition
                        // is a division before denominators are aligned.
                        for (int i = 0; i < _LNum.Count; i++)
                        {
                            _gpBase.ReplaceTerme(_LNum[i], new MthTermeGpDiv(_LNum[i], new MthTermeNum(1)));
                        }

                        _LDiv.Clear();
                        MthTermesUtils.GetTermes(false, ref _LDiv, _gpBase, false);

                        // The rule reports whatever PutAllDivToSameDeno returns, and only then
                        // builds the combined fraction.
                        _return = MthTermesUtils.PutAllDivToSameDeno(_LDiv);

                        if (_return)
                        {
                            _LDiv.Clear();
                            MthTermesUtils.GetTermes(false, ref _LDiv, _gpBase, false);

                            // The shared denominator is read from the first division's
                            // denominator, cast as a number.
                            float _Den0Value = (_LDiv[0].Denominator.LTerm[0] as MthTermeNum).NumSignedValue;

                            MthTermeGpAdd _gpAdd = new MthTermeGpAdd();
                            for (int i = 0; i < _LDiv.Count; i++)
                            {
                                // m_ForceBracket is cleared on each numerator before its clone
                                // goes into the new addition.
                                _LDiv[i].Numerator.m_ForceBracket = false;
                                _gpAdd.AddTerme(MthTermesUtils.Clone_LL(_LDiv[i].Numerator));
                            }

                            MthTermeGpDiv _gpDiv = new MthTermeGpDiv(_gpAdd, new MthTermeNum(_Den0Value));
                            // All old terms are dropped and the addition keeps just the single
                            // combined division.
                            _gpBase.RemoveAll();
                            _gpBase.AddTerme(_gpDiv);
                        }

                        #endregion
                    }
                }             
            }

            return _return;
        }



        #endregion
        #endregion
    }
}
