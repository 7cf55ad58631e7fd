/*
 * Stores an equation as two additive groups, a left and a right member, each starting empty or
 * holding the single term given to the constructor. Parse builds one from text by splitting on '='
 * and running MthTermeParser on each side, and Clone copies both members into a new instance.
 * ApplyMult and ApplyDiv rewrite every top-level term of both members in place, while ApplyFunc
 * hands nested groups and then the members themselves to a caller-supplied callback. IsQuadratic
 * reports whether a shallow term with a numeric power of 2 or more is present, and whether that
 * term is a denominator.
 */
using System.Collections.Generic;
using TALRETRA.Math.Equation;
using TALRETRA.Utils;

namespace TALRETRA.Math.Equation
{
    //equation - a = b

    public class MthEquation : ICloneable<MthEquation>
    {
        /// <summary>
        /// Callback run by ApplyFunc on one group; ApplyFunc OR-s the results, so it returns true
        /// if any call returned true.
        /// </summary>
        public delegate bool SimplifyDel(MthTermeGpBase _gp);
        public MthTermeGpAdd LeftMember { get { return m_LeftMember; } }
        public MthTermeGpAdd RightMember { get { return m_RightMember; } }

        /// <summary>
        /// Created with the equation and never replaced; the properties hand out these same
        /// instances, so callers that edit LeftMember or RightMember change this equation directly.
        /// </summary>
        MthTermeGpAdd m_LeftMember = new MthTermeGpAdd();
        MthTermeGpAdd m_RightMember = new MthTermeGpAdd();

        public MthEquation()
        { }

        /// <summary>
        /// Each side becomes the only term of its member group.
        /// </summary>
        public MthEquation(MthTermeBase _left, MthTermeBase _right)
        {
            m_LeftMember.AddTerme(_left);
            m_RightMember.AddTerme(_right);
        }

        /// <summary>
        /// Both arguments are passed unchanged to Print_LL for each member, and the two results are
        /// joined around " = ".
        /// </summary>
        public string Print(int _signed = -1, bool _pow = true)
        {
            string left = m_LeftMember.Print_LL(_signed,_pow);
            string right = m_RightMember.Print_LL(_signed, _pow);
            return left + " = " + right;
        }

        /// <summary>
        /// Nested groups from both members are handed to _func first, and the two top-level members
        /// last. Every call runs even after one returns true, because |= does not short-circuit.
        /// </summary>
        public bool ApplyFunc(SimplifyDel _func)
        {
            bool simp = false;
            List<MthTermeGpBase> l = new List<MthTermeGpBase>();

            MthTermesUtils.GetTermes<MthTermeGpBase>(true, ref l, LeftMember, false);
            MthTermesUtils.GetTermes<MthTermeGpBase>(true, ref l, RightMember, false);
            for (int i = 0; i < l.Count; i++)
            {
                simp |= _func(l[i]);
            }
            simp |= _func(LeftMember);
            simp |= _func(RightMember);

            return simp;
        }

        /// <summary>
        /// Only terms with Depth 2 or less are checked. Each match overwrites Rslt, so the last
        /// matching term decides the result: 0 when nothing matches, -1 when that term is a
        /// denominator, 1 otherwise.
        /// </summary>
        public int IsQuadratic(string _value)
        {
            int Rslt = 0;
            List<MthTermeBase> l = new List<MthTermeBase>();

            MthTermesUtils.GetTermes(true, ref l, m_LeftMember, _value, false);
            MthTermesUtils.GetTermes(true, ref l, m_RightMember, _value, false);
            //onlier term 1 depth
            l.RemoveAll(Trm => Trm.Depth > 2);

            for (int i = 0; i < l.Count; i++)
            {
                //if match pow
                if (l[i].Pow != null && l[i].Pow is MthTermeNum && (l[i].Pow as MthTermeNum).NumValue >= 2)
                {
                    //is Denominator
                    if (MthTermesUtils.IsDenominator(l[i]))
                        Rslt = -1;
                    else
                        Rslt = 1;
                }
            }
            return Rslt;
        }

        public void ApplyMult(MthTermeBase _value)
        {
            List<MthTermeBase> l_LeftMemberTerm= new List<MthTermeBase>();
            // The terms are copied into a separate list first, so removing them from the member
            // does not change the list being iterated.
            l_LeftMemberTerm.AddRange(m_LeftMember.LTerm);
            
            for (int i=0;i< l_LeftMemberTerm.Count;i++)
                m_LeftMember.RemoveTerme(l_LeftMemberTerm[i]);

            // Each old term t becomes a product of t and _value, so a left member holding a and b
            // ends up holding a*v and b*v. Each product is built from its own Clone_LL results
            // rather than from the original references.
            for (int i = 0; i < l_LeftMemberTerm.Count; i++)
                m_LeftMember.AddTerme(new MthTermeGpMult(MthTermesUtils.Clone_LL(l_LeftMemberTerm[i]), MthTermesUtils.Clone_LL(_value)));

            List<MthTermeBase> l_RightMemberTerm = new List<MthTermeBase>();
            l_RightMemberTerm.AddRange(m_RightMember.LTerm);

            for (int i = 0; i < l_RightMemberTerm.Count; i++)
                m_RightMember.RemoveTerme(l_RightMemberTerm[i]);

            for (int i = 0; i < l_RightMemberTerm.Count; i++)
                m_RightMember.AddTerme(new MthTermeGpMult(MthTermesUtils.Clone_LL(l_RightMemberTerm[i]), MthTermesUtils.Clone_LL(_value)));
        }

        /// <summary>
        /// Same steps as ApplyMult, but each term is wrapped in a quotient by _value.
        /// </summary>
        public void ApplyDiv(MthTermeBase _value)
        {
            List<MthTermeBase> l_LeftMemberTerm = new List<MthTermeBase>();
            l_LeftMemberTerm.AddRange(m_LeftMember.LTerm);

            for (int i = 0; i < l_LeftMemberTerm.Count; i++)
                m_LeftMember.RemoveTerme(l_LeftMemberTerm[i]);

            for (int i = 0; i < l_LeftMemberTerm.Count; i++)
                m_LeftMember.AddTerme(new MthTermeGpDiv(MthTermesUtils.Clone_LL(l_LeftMemberTerm[i]), MthTermesUtils.Clone_LL(_value)));

            List<MthTermeBase> l_RightMemberTerm = new List<MthTermeBase>();
            l_RightMemberTerm.AddRange(m_RightMember.LTerm);

            for (int i = 0; i < l_RightMemberTerm.Count; i++)
                m_RightMember.RemoveTerme(l_RightMemberTerm[i]);

            for (int i = 0; i < l_RightMemberTerm.Count; i++)
                m_RightMember.AddTerme(new MthTermeGpDiv(MthTermesUtils.Clone_LL(l_RightMemberTerm[i]), MthTermesUtils.Clone_LL(_value)));
        }

        public static MthEquation Parse(string _equation)
        {
            // Exactly one '=' is required; "a=b=c" splits into three parts, so it returns null, as
            // it also does when either side parses to null.
            string[] LRslt = _equation.Split('=');
            //left and right members
            MthEquation Rslt = null;
            if (LRslt.Length == 2)
            {
                MthTermeParser P = new MthTermeParser();
                MthTermeBase LeftM = P.Execute(LRslt[0]);
                MthTermeBase RightM = P.Execute(LRslt[1]);
                //valid left and right member
                if (LeftM != null && RightM != null)
                    Rslt = new MthEquation(LeftM, RightM);

            }
            return Rslt;
        }

     
        /// <summary>
        /// Each cloned member group becomes the single term of the new equation's member, so the
        /// clone nests one group level deeper than the original.
        /// </summary>
        public MthEquation Clone()
        {
            MthTermeBase cloneLeft = m_LeftMember.Clone();
            MthTermeBase cloneRight = m_RightMember.Clone();
            return new MthEquation(cloneLeft, cloneRight);
        }
    }
}
