/*
 * Rewrites a literal equation step by step until the chosen unknown stands alone, then returns the
 * right member as the result. The constructor stores the equation and parses the unknown's name
 * into a term. Solve can first make a reparsed copy with text substitutions; Solve_LL then runs
 * the rewrite loop Solve_LLL and normalises the sign. Each loop pass combines simplification,
 * moving terms between sides, multiplying or dividing both sides, factorising by the unknown and
 * developing, and repeats while any step reports a change, up to a pass limit. The equation object
 * is modified in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALRETRA.Utils;

namespace TALRETRA.Math.Equation
{
    /// <summary>
    /// Littérale equation solver
    /// @warning You should always create a new MthEquationSolver to solve a new equation
    /// </summary>
    public class MthEquationSolver
    {
        #region attributes
        /// <summary>
        /// The unknown, parsed once from the constructor string; its printed form is the name the
        /// helper calls search for.
        /// </summary>
        private MthTermeStr m_TermeToSolve;

        /// <summary>
        /// Without substitutions, Solve works on this object directly, so solving rewrites the
        /// stored equation itself.
        /// </summary>
        private MthEquation m_Eqt;

        #endregion attributes
        #region ctor/dtor
        public MthEquationSolver(MthEquation _eqt, string _ToSolve = "x")
        {
            m_Eqt = _eqt;
            m_TermeToSolve = MthTermeStr.Parse(_ToSolve);
        }
        #endregion ctor/dtor
        #region methods

        /// <summary>
        /// @brief Solving equation
        /// Use this method to resolve equation
        /// </summary>
        /// <returns> The resolved Termes</returns>
        public MthTermeBase Solve(params KeyValuePair<string, string>[] _replace)
        {
            MthEquation repEqt = null;
            if (_replace.Length > 0)
            {
                // Printing with sign and exponents and then parsing again gives an independent
                // copy, so the substitutions below leave m_Eqt untouched.
                repEqt = MthEquation.Parse(m_Eqt.Print(-1, true));
                for (int i = 0; i < _replace.Length; i++)
                {
                    // Pairs are applied in array order, each to both members.
                    MthTermesUtils.FindAndReplace(repEqt.RightMember, _replace[i].Key, _replace[i].Value);
                    MthTermesUtils.FindAndReplace(repEqt.LeftMember, _replace[i].Key, _replace[i].Value);
                }
            }
            else
            {
                // No copy is made here, so the loop rewrites m_Eqt and a second call would start
                // from the already-solved form.
                repEqt = m_Eqt;
            }
            return Solve_LL(repEqt);
        }

        #endregion methods
        #region commands/queries

              /// <summary>
              /// @brief Solving equation
              /// Use this method to resolve equation
              /// </summary>
              /// <returns> The resolved Termes</returns>
        private MthTermeBase Solve_LL(MthEquation _eqt)
        {
            MthTermeBase o_ReturnTerme = null;

            // Mutates _eqt in place; the lines below read its final members.
            Solve_LLL(_eqt);
            //Check if termes sign are reverse
            //Exp: -x-1=-1*x <=> -x = -1*x+1
            if (_eqt.LeftMember.Print(-1, true) == "-" + m_TermeToSolve.Print(0, true))
            {
                _eqt.LeftMember.InverseSign();
                _eqt.RightMember.InverseSign();
            }
            // The result is the live right member of the equation object, not a copy.
            o_ReturnTerme = _eqt.RightMember;

            return o_ReturnTerme;
        }

        /// <summary>
        /// @brief Solving equation
        /// Use this method to resolve equation
        /// </summary>
        private void Solve_LLL(MthEquation _eqt)
        {
            Logger.Log("Solver : " + _eqt.Print(-1, true), "Solver");
            bool b_OptFind = false;

            // This first simplification passes the extra true flag and runs once. Its result is
            // cleared at the start of the loop, so it does not force a second pass.
            b_OptFind |= MthEquationSimplifier.SimplifyEquation(_eqt, true);

            int i_UnPass = 0;

            do
            {
                b_OptFind = false;

                // A result of 1 divides both sides by the unknown and -1 multiplies them by it;
                // any other value leaves the equation as it is.
                int isQuad = _eqt.IsQuadratic(m_TermeToSolve.Print());
                if (isQuad == 1)
                {
                    _eqt.ApplyDiv(m_TermeToSolve);
                }
                else if (isQuad == -1)
                {
                    _eqt.ApplyMult(m_TermeToSolve);
                }

                b_OptFind |= MthEquationSimplifier.SimplifyEquation(_eqt);
                // Gathers the terms that involve the unknown on the left and moves the others to
                // the right.
                MthEquationUtils.PutOnSameSide(ref _eqt, m_TermeToSolve.Print());
                Logger.Log("1-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
                b_OptFind |= MthEquationSimplifier.SimplifyEquation(_eqt);
                Logger.Log("2-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                // When every occurrence of the unknown sits in a denominator, each term on both
                // sides is multiplied by the unknown to pull it out of the denominators.
                if (AllXAreDeno(_eqt))
                {
                    MthEquationUtils.Operate(ref _eqt, "*", m_TermeToSolve.Print());
                    Logger.Log("3-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                    b_OptFind |= MthEquationSimplifier.SimplifyEquation(_eqt);
                    Logger.Log("4-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
                }

                // Factorises by the unknown repeatedly while TryFactorise reports a match. The
                // counter breaks out after the 11th call, so at most 11 calls are made per pass.
                bool b_DoItAgs = true;
                int i_UnSecurity = 0;
                while (b_DoItAgs)
                {
                    b_DoItAgs = TryFactorise(_eqt);
                    if (b_DoItAgs)
                    {
                        b_OptFind = true;
                    }

                    i_UnSecurity++;
                    if (i_UnSecurity > 10)
                    {
                        Logger.Log("SECURITY STOP FACTO", "Solver");
                        break;
                    }
                }

                Logger.Log("5-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
                b_OptFind |= MthEquationSimplifier.SimplifyEquation(_eqt);
                Logger.Log("6-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                b_OptFind |= MthEquationUtils.PutOnSameSide(ref _eqt, m_TermeToSolve.Print());
                Logger.Log("7-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                if (MthEquationSimplifier.SimplifyEquation(_eqt))
                {
                    b_OptFind = true;
                }
                Logger.Log("8-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                // FreeX peels one layer off the single term that holds the unknown. While it
                // reports progress, it is called again with a simplification each time. The
                // counter stops after 4 more calls.
                bool b_Freed = FreeX(_eqt);
                Logger.Log("9-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
                b_OptFind |= MthEquationSimplifier.SimplifyEquation(_eqt);
                Logger.Log("10-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
                int i_UnS = 0;
                while (b_Freed)
                {
                    b_OptFind = true;
                    b_Freed = FreeX(_eqt);
                    b_OptFind |= MthEquationSimplifier.SimplifyEquation(_eqt);
                    i_UnS++;
                    if (i_UnS > 3)
                    {
                        Logger.Log("Security free X", "Solver");
                        b_Freed = false;
                    }
                }
                Logger.Log("11-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                if (MthEquationUtils.PutOnSameSide(ref _eqt, m_TermeToSolve.Print()))
                {
                    b_OptFind = true;
                }
                Logger.Log("12-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
                if (MthEquationSimplifier.SimplifyEquation(_eqt))
                {
                    b_OptFind = true;
                }
                Logger.Log("13-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                if (TryFactorise(_eqt))
                {
                    b_OptFind = true;
                }
                Logger.Log("14-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                if (!b_OptFind)
                {
                    b_OptFind = _eqt.ApplyFunc(MthTermesUtils.Develop_LL);
                }
                Logger.Log("15-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
                if (!b_OptFind && MthEquationUtils.PutOnSameSide(ref _eqt, m_TermeToSolve.Print()))
                {
                    b_OptFind = true;
                }
                Logger.Log("16-Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");

                if (_eqt.ApplyFunc(MthTermesUtils.Develop_LL))
                {
                    b_OptFind = true;
                }

                // After the 11th pass, b_OptFind is forced false, so the do-while ends even if the
                // equation is still changing.
                i_UnPass++;
                if (i_UnPass > 10)
                {
                    b_OptFind = false;
                    Logger.Log("SOLVE STOP BY SECURITY COUNT", "Solver");
                }
                Logger.Log("Solver pass : " + i_UnPass + " : " + _eqt.Print(), "Solver");
            }
            while (b_OptFind);

            Logger.Log("Solved : " + _eqt.Print(), "Solver");
        }

        /// <summary>
        /// Collects every term that matches the unknown on both sides. Returns true only when at
        /// least one was found and IsDenominator holds for each of them; an equation without the
        /// unknown gives false.
        /// </summary>
        bool AllXAreDeno(MthEquation _eqt)
        {
            bool b_Allxdeno = true;

            List<MthTermeBase> l_termes = new List<MthTermeBase>();
            MthTermesUtils.GetTermes(true, ref l_termes, _eqt.LeftMember, m_TermeToSolve);
            MthTermesUtils.GetTermes(true, ref l_termes, _eqt.RightMember, m_TermeToSolve);
            if (l_termes.Count == 0)
            {
                b_Allxdeno = false;
            }
            else
            {
                for (int i = 0; i < l_termes.Count; i++)
                {
                    if (!MthTermesUtils.IsDenominator(l_termes[i]))
                    {
                        b_Allxdeno = false;
                        break;
                    }
                }
            }

            return b_Allxdeno;
        }

        /// <summary>
        /// The candidates are both members plus every addition group nested in them. For each
        /// candidate, the child terms found by GetTermes (restricted to product and quotient types)
        /// are counted as containing the unknown or not. If there is at least one such term and
        /// every one contains it, the group is passed to Factorise_LL by the unknown and the result
        /// is simplified. Returns true if any group qualified. For example, in x*a + x*b both
        /// addends contain x, so that group qualifies.
        /// </summary>
        bool TryFactorise(MthEquation _eqt)
        {
            bool b_Find = false;

            List<MthTermeGpAdd> l_termes = new List<MthTermeGpAdd>();
            l_termes.Add(_eqt.LeftMember);
            l_termes.Add(_eqt.RightMember);
            MthTermesUtils.GetTermes(true, ref l_termes, _eqt.LeftMember);
            MthTermesUtils.GetTermes(true, ref l_termes, _eqt.RightMember);

            for (int i = 0; i < l_termes.Count; i++)
            {
                List<MthTermeBase> l_Addlterm = new List<MthTermeBase>();
                MthTermesUtils.GetTermes(false, ref l_Addlterm, l_termes[i], false, typeof(MthTermeGpMult), typeof(MthTermeGpDiv));

                List<MthTermeBase> l_unLt = new List<MthTermeBase>();
                int i_WithUnknown = 0;
                for (int j = 0; j < l_Addlterm.Count; j++)
                {
                    l_unLt.Clear();
                    MthTermesUtils.GetTermes(false, ref l_unLt, l_Addlterm[j], m_TermeToSolve);
                    if (l_unLt.Count > 0)
                    {
                        i_WithUnknown++;
                    }
                }

                // A group where any addend lacks the unknown, such as x*a + b, is skipped.
                if (i_WithUnknown > 0 && i_WithUnknown == l_Addlterm.Count)
                {
                    b_Find = true;
                    MthEquationSimplifier.SimplifyTerm(MthTermesUtils.Factorise_LL(m_TermeToSolve.Print(), l_termes[i]));
                }
            }

            return b_Find;
        }

        /// <summary>
        /// Acts only when exactly one term in the whole equation matches the unknown; with zero or
        /// several matches it returns false. If that term is under a division of depth 1, both
        /// sides are multiplied by that division's denominator. If the term is itself a
        /// denominator, both sides are multiplied by the unknown. Otherwise, both sides are divided
        /// by the product of its siblings, or, with no siblings inside a division, multiplied by
        /// that division's denominator. For example, in 3*x = 6 the only sibling is 3, so both
        /// sides are divided by 3.
        /// </summary>
        bool FreeX(MthEquation _eqt)
        {
            bool b_Find = false;

            //Get All Termes who contains x
            List<MthTermeBase> l_termes = new List<MthTermeBase>();
            MthTermesUtils.GetTermes(true, ref l_termes, _eqt.LeftMember, m_TermeToSolve);
            MthTermesUtils.GetTermes(true, ref l_termes, _eqt.RightMember, m_TermeToSolve);

            if (l_termes.Count == 1)
            {
                MthTermeBase btm = l_termes[0];

                // This instance is only a default; IsDenominatorRecurs sets it through the out
                // parameter.
                MthTermeGpDiv al_getDiv = new MthTermeGpDiv();
                if (MthTermesUtils.IsDenominatorRecurs(btm, out al_getDiv) && al_getDiv.Depth == 1)
                {
                    b_Find = true;
                    MthEquationUtils.Operate(ref _eqt, "*", al_getDiv.Denominator.Print(-1, true));
                }
                else if (btm.Parent is MthTermeGpMult || btm.Parent is MthTermeGpDiv)
                {

                    bool isDeno = MthTermesUtils.IsDenominator(btm);
                    if (isDeno)
                    {
                        b_Find = true;
                        MthEquationUtils.Operate(ref _eqt, "*", m_TermeToSolve.Print());
                    }
                    else
                    {
                        List<MthTermeBase> l_Broth = btm.Parent.GetBrother(btm);

                        if (l_Broth.Count > 0)
                        {
                            b_Find = true;
                            MthTermeGpMult l_mth = new MthTermeGpMult();
                            for (int i = 0; i < l_Broth.Count; i++)
                            {
                                // Clones are used so the siblings stay in the tree; Operate
                                // re-parses the product from its printed text.
                                l_mth.AddTerme(MthTermesUtils.Clone_LL(l_Broth[i]));
                            }
                            MthEquationUtils.Operate(ref _eqt, "/", l_mth.Print(-1));
                        }
                        else if (btm.Parent is MthTermeGpDiv && !isDeno)
                        {
                            MthTermeGpDiv al_div = btm.Parent as MthTermeGpDiv;

                            b_Find = true;
                            MthTermeGpMult l_mth = new MthTermeGpMult();
                            l_mth.AddTerme(MthTermesUtils.Clone_LL(al_div.Denominator));
                            MthEquationUtils.Operate(ref _eqt, "*", l_mth.Print(-1));
                        }
                    }
                }
            }

            return b_Find;
        }


        #endregion commands/queries
    }

}
