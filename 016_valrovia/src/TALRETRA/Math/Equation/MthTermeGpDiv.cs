/*
 * Represents a fraction as two bracketed product groups, one for the numerator and one for the
 * denominator, while the inherited child list m_LTerme holds the union of both sides. Terms enter
 * through AddTerme_LL, where a negative index selects the denominator. Side-specific queries such
 * as IndexOf, GetBrother, RemoveTerme and ReplaceTerme are routed to the product that holds the
 * term. After a side group is edited directly or simplified, MAJFromNumDeno has to run to bring
 * m_LTerme, parent links and depths back in line with the two products. Sorting and printing go
 * through both products.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TALRETRA.Math.Equation
{
    public class MthTermeGpDiv : MthTermeGpBase
    {
        public MthTermeGpMult Numerator { get { return m_Numerator; } }
        public MthTermeGpMult Denominator { get { return m_Denominator; } }
        /// <summary>
        /// Both sides are created with forced brackets, so a side with more than one factor prints
        /// inside parentheses in SortedPrint_LL.
        /// </summary>
        protected MthTermeGpMult m_Numerator = new MthTermeGpMult(true);
        protected MthTermeGpMult m_Denominator = new MthTermeGpMult(true);

        public MthTermeGpDiv() : base() { }

        public override MthTermeBase Clone()
        {
            // The cloned side groups go through the two-argument constructor, and so through
            // AddTerme_LL and its grouping simplification like any new term; the exponent is
            // cloned separately.
            var gDiv = new MthTermeGpDiv(m_Numerator.Clone(), m_Denominator.Clone());
            
            if (m_Pow != null)
            {
                gDiv.SetPow(m_Pow.Clone());
            }

            return gDiv;
        }

        public void ClearNumerator()
        {
            m_Numerator.RemoveAll();
            // Resyncing drops the removed terms from m_LTerme and clears their parent links.
            MAJFromNumDeno();
        }

        public void ClearDenominator()
        {
            m_Denominator.RemoveAll();
            MAJFromNumDeno();
        }

        /// <summary>
        /// Returns the position inside the term's own side product, not inside m_LTerme; a term
        /// that is not a child of this division gives -1.
        /// </summary>
        public override int IndexOf(MthTermeBase _terme)
        {
            int Index = -1;
            if (m_LTerme.Contains(_terme))
            {
                if (MthTermesUtils.IsDenominator(_terme))
                {
                    Index = m_Denominator.IndexOf(_terme);
                }
                else
                {
                    Index = m_Numerator.IndexOf(_terme);
                }
            }

            return Index;
        }
        /// <summary>
        /// The term is detached from the division before its side product removes it; a term that
        /// is not a child leaves the division unchanged.
        /// </summary>
        public override MthTermeGpBase RemoveTerme(MthTermeBase _terme)
        {
            if (m_LTerme.Contains(_terme))
            {
                bool isDeno = MthTermesUtils.IsDenominator(_terme);
                
                m_LTerme.Remove(_terme);
                _terme.m_Parent = null;

                if (isDeno){m_Denominator.RemoveTerme(_terme);}
                else{m_Numerator.RemoveTerme(_terme);}
            }
            
            return this;
        }

        /// <summary>
        /// Only a list of exactly two terms is used, as numerator then denominator; any other count
        /// leaves an empty division.
        /// </summary>
        public MthTermeGpDiv(params MthTermeBase[] _termes) : this()
        {
            if (_termes.Length == 2)
            {
                AddTerme_LL(_termes[0], 1);
                AddTerme_LL(_termes[1], -1);
            }
        }
        public MthTermeGpDiv(MthTermeBase _Numerator, MthTermeBase _Denominator) : this()
        {
            AddTerme_LL(_Numerator, 1);
            AddTerme_LL(_Denominator, -1);
        }

        public override MthTermeGpBase ReplaceTerme(MthTermeBase _old, MthTermeBase _new)
        {
            bool Denominator = MthTermesUtils.IsDenominator(_old);
            // Detaching the new term from its current parent first keeps it from sitting in two
            // groups at once.
            if (_new.Parent != null) { _new.Parent.RemoveTerme(_new); }
            // The side is taken from the old term, so the replacement lands on the same side of
            // the fraction.
            if (Denominator)
            {
                m_Denominator.ReplaceTerme(_old, _new);
            }
            else
            {
                m_Numerator.ReplaceTerme(_old, _new);
            }

            m_LTerme.Remove(_old);
            m_LTerme.Add(_new);
            _new.m_Parent = this;

            // Simplify
            if (_new is MthTermeGpBase)
            {
                MthEquationSimplifier.SimplifyGroupInGroup(_new as MthTermeGpBase);

                MAJFromNumDeno();
            }

            return this;
        }

        /// <summary>
        /// Terms already present are ignored. A negative index selects the denominator and zero or
        /// above the numerator; the constructors add the first term with 1 and the second with -1.
        /// </summary>
        public override MthTermeGpBase AddTerme_LL(MthTermeBase _terme, int _index)
        {
            if (!m_LTerme.Contains(_terme))
            {
                m_LTerme.Add(_terme);

                if (_index < 0)
                {
                    m_Denominator.AddTerme(_terme);
                }
                else
                {
                    m_Numerator.AddTerme(_terme);
                }
                // Parent and depth point at this division even though the term is stored in a side
                // product, matching what MAJFromNumDeno maintains.
                _terme.m_Parent = this;
                _terme.SetDepth(m_Depht + 1);

                // If the term was serving as another term's exponent, that owner's exponent is
                // cleared so the term is no longer linked there.
                if (_terme.m_PowRoot != null)
                {
                    _terme.m_PowRoot.m_Pow = null;
                }
                _terme.m_PowRoot = null;

                // Simplify
                if (_terme is MthTermeGpBase)
                {
                    // Simplification can rewrite the side product's contents, so the union list is
                    // rebuilt afterwards.
                    MthEquationSimplifier.SimplifyGroupInGroup(_terme as MthTermeGpBase);

                    MAJFromNumDeno();
                }
            }

            return this;
        }

        /// <summary>
        /// The first pass removes entries found in neither side and orphans them, stepping i back
        /// after each removal so no element is skipped. The next two passes add any side term not
        /// yet listed, reparenting it to this division one level deeper.
        /// </summary>
        public void MAJFromNumDeno()
        {
            for (int i = 0; i < m_LTerme.Count; i++)
            {
                if (!m_Numerator.LTerm.Contains(m_LTerme[i]) && !m_Denominator.LTerm.Contains(m_LTerme[i]))
                {
                    m_LTerme[i].m_Parent = null;
                    m_LTerme.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < m_Numerator.LTerm.Count; i++)
            {
                if (!m_LTerme.Contains(m_Numerator.LTerm[i]))
                {
                    m_LTerme.Add(m_Numerator.LTerm[i]);
                    m_Numerator.LTerm[i].m_Parent = this;
                    m_Numerator.LTerm[i].SetDepth(m_Depht + 1);
                }
            }
            for (int i = 0; i < m_Denominator.LTerm.Count; i++)
            {
                if (!m_LTerme.Contains(m_Denominator.LTerm[i]))
                {
                    m_LTerme.Add(m_Denominator.LTerm[i]);
                    m_Denominator.LTerm[i].m_Parent = this;
                    m_Denominator.LTerm[i].SetDepth(m_Depht + 1);
                }
            }
        }

        public override void Sort(int _signed = 0)
        {
            // Each side is sorted in place before the union list.
            m_Numerator.Sort(_signed);
            m_Denominator.Sort(_signed);

            base.Sort(_signed);
        }

        public override List<MthTermeBase> GetBrother(MthTermeBase _tr)
        {
            var LRep = new List<MthTermeBase>();

            // Brothers are only the other factors on the same side: for a*b / c the brothers of a
            // are [b], c has none, and a non-child gets an empty list.
            if (IsAParent(_tr))
            {
                if (m_Numerator.LTerm.Contains(_tr))
                {
                    for (int i = 0; i < m_Numerator.LTerm.Count; i++)
                    {
                        if (m_Numerator.LTerm[i] != _tr)
                        {
                            LRep.Add(m_Numerator.LTerm[i]);
                        }
                    }
                }
                else if (m_Denominator.LTerm.Contains(_tr))
                {
                    for (int i = 0; i < m_Denominator.LTerm.Count; i++)
                    {
                        if (m_Denominator.LTerm[i] != _tr)
                        {
                            LRep.Add(m_Denominator.LTerm[i]);
                        }
                    }
                }
            }

            return LRep;
        }

        protected internal override void InverseSign()
        {
            var lNums = new List<MthTermeStr>();
            // Negating the fraction flips the sign of the first string or number leaf collected by
            // MthTermesUtils.GetTermes; with no such leaf nothing changes.
            MthTermesUtils.GetTermes<MthTermeStr>(false, ref lNums, this, false); 
            if (lNums.Count > 0) { lNums[0].InverseSign(); }
        }

        protected internal override string SortedPrint_LL(int _signed = 0, bool _sorted = true, bool _pow = false)
        {
            // For numerator a*b and denominator c this yields "(a * b) / c", the brackets coming
            // from the forced-bracket side products.
            string Value = "";
            Value += m_Numerator.SortedPrint_LL(_signed, _sorted, _pow);
            Value += " / ";
            Value += m_Denominator.SortedPrint_LL(_signed, _sorted, _pow);
           
            return Value; 
        }
    }
}
