/*
 * Group node holding an ordered list of child terms. Every add goes through AddTerme_LL, which
 * keeps the tree consistent: it detaches the term from its previous parent or exponent slot, then
 * sets its parent and depth. Printing wraps the subclass's SortedPrint_LL with the sign, brackets
 * and exponent; Print_LL asks for insertion order and SortedPrint for sorted order. Sign inversion
 * and depth changes pass down recursively to the children.
 */
using System;
using System.Collections.Generic;

namespace TALRETRA.Math.Equation
{
    public abstract class MthTermeGpBase : MthTermeBase
    {
        #region attributes
        /// <summary>
        /// LTerm exposes this list directly. Adding through AddTerme rather than the list is what
        /// keeps parent and depth links right.
        /// </summary>
        protected internal List<MthTermeBase> m_LTerme = new List<MthTermeBase>();

        protected internal bool m_ForceBracket = false;

        protected internal bool m_IsAFunction = false;
        #endregion attributes
        #region ctor/dtor
        protected MthTermeGpBase()
        {
        }
        #endregion ctor/dtor
        #region methods

        public List<MthTermeBase> LTerm
        {
            get { return m_LTerme; }
        }

        /// <summary>
        /// Returns -1 when the term is not a direct child.
        /// </summary>
        public virtual int IndexOf(MthTermeBase _terme)
        {
            int i_Index = -1;
            if (m_LTerme.Contains(_terme))
            {
                i_Index = m_LTerme.IndexOf(_terme);
            }

            return i_Index;
        }

        /// <summary>
        /// The removed term loses its parent link, but its depth is left as it was.
        /// </summary>
        public virtual MthTermeGpBase RemoveTerme(MthTermeBase _terme)
        {
            if (m_LTerme.Contains(_terme))
            {
                m_LTerme.Remove(_terme);
                _terme.m_Parent = null;
            }

            return this;
        }

        public MthTermeGpBase RemoveTerme<T>(List<T> _lterme) where T : MthTermeBase
        {
            for (int i = 0; i < _lterme.Count; i++)
            {
                RemoveTerme(_lterme[i]);
            }

            return this;
        }

        public virtual MthTermeGpBase ReplaceTerme(MthTermeBase _old, MthTermeBase _new)
        {
            // The index is read from _old's own parent before removal, so when _old belongs to
            // this group the new term takes its slot. An index of -1 appends.
            int i_Index = _old.Index;

            RemoveTerme(_old);

            if (_new.Parent != null)
            {
                _new.Parent.RemoveTerme(_new);
            }

            AddTerme_LL(_new, i_Index);

            return this;
        }

        public virtual MthTermeGpBase AddTerme_LL(MthTermeBase _terme, int _index)
        {
            // A term already in this group is ignored, so adding it twice changes nothing.
            if (!m_LTerme.Contains(_terme))
            {
                // An index past the end is clamped. For example, with 2 children, index 5 becomes
                // 2, which appends.
                if (_index > m_LTerme.Count)
                {
                    _index = m_LTerme.Count;
                }

                // A term has at most one parent, so it is first taken out of any other group.
                if (_terme.Parent != null)
                {
                    _terme.Parent.RemoveTerme(_terme);
                }

                int i_Index = _index < 0 ? m_LTerme.Count : _index;
                m_LTerme.Insert(i_Index, _terme);

                _terme.m_Parent = this;
                // SetDepth recurses through groups, so the whole subtree below the term is
                // renumbered.
                _terme.SetDepth(m_Depht + 1);

                // A term taken from an exponent slot leaves that slot empty on its former base.
                if (_terme.m_PowRoot != null)
                {
                    _terme.m_PowRoot.m_Pow = null;
                }
                _terme.m_PowRoot = null;
            }

            return this;
        }

        public virtual MthTermeGpBase AddTerme(params MthTermeBase[] _termes)
        {
            for (int i = 0; i < _termes.Length; i++)
            {
                AddTerme_LL(_termes[i], -1);
            }

            return this;
        }

        public virtual void RemoveAll()
        {
            // The list is copied first because each RemoveTerme call shrinks m_LTerme.
            List<MthTermeBase> ll_Toremove = new List<MthTermeBase>();
            ll_Toremove.AddRange(m_LTerme);
            for (int i = 0; i < ll_Toremove.Count; i++)
            {
                RemoveTerme(ll_Toremove[i]);
            }
        }

        public override string Print(int _signed, bool _pow = false)
        {
            string s_ToPrint = Print_LL(_signed, _pow);
            return s_ToPrint;
        }

        public override string SortedPrint(int _signed = 0, bool _pow = false)
        {
            // Brackets are added when printing signed, when nested in a parent, when the exponent
            // is printed, when the group is itself an exponent, or when forced. They are never
            // added for a function node or a direct child of one. For example, a sum inside a
            // product prints as (a + b), but as a cosinus child it prints as a + b inside
            // cos(...).
            bool b_Bracket = _signed > 0 || m_Parent != null;
            b_Bracket |= _pow && m_Pow != null;
            b_Bracket |= IsPow();
            b_Bracket |= m_ForceBracket;


            if(m_IsAFunction || (m_Parent != null && m_Parent.m_IsAFunction))
            {
                b_Bracket = false;
            }


            string s_ToPrint = "";
            if (_signed > 0)
            {
                s_ToPrint += MthTermesUtils.MthSignToString(m_Sign);
            }

            if (b_Bracket)
                s_ToPrint += "(";
            s_ToPrint += SortedPrint_LL(_signed, true, _pow);
            if (b_Bracket)
                s_ToPrint += ")";

            if (_pow && m_Pow != null)
            {
                // The exponent follows a caret and is printed with the same flags.
                s_ToPrint += "^" + m_Pow.Print_LL(_signed, _pow);
            }

            return s_ToPrint;
        }

        public virtual List<float> GetScalarPart()
        {
            List<float> scalar = new List<float>();
            List<MthTermeNum> numTermList = new List<MthTermeNum>();
            // Gathers the numeric terms below this group and returns their signed values.
            MthTermesUtils.GetTermes(false, ref numTermList, this);
            for (int i = 0; i < numTermList.Count; i++)
            {
                scalar.Add(numTermList[i].NumSignedValue);
            }
            return scalar;
        }

        public virtual List<string> GetAlphaPart(bool _signed)
        {
            List<string> alphaPart = new List<string>();
            List<MthTermeStr> alphaTermList = new List<MthTermeStr>();
            MthTermesUtils.GetTermes(false, ref alphaTermList, this);
            // Numeric terms are dropped, so only letter parts remain.
            alphaTermList.RemoveAll((MthTermeStr _tr) =>
            {
                return _tr is MthTermeNum;
            });

            for (int i = 0; i < alphaTermList.Count; i++)
            {
                if (_signed)
                {
                    alphaPart.Add(alphaTermList[i].SzSignedValue);
                }
                else
                {
                    alphaPart.Add(alphaTermList[i].SzValue);
                }
            }
            // Sorting makes groups with the same letters in different orders yield equal lists.
            alphaPart.Sort();
            return alphaPart;
        }

        public virtual void Sort(int _signed = 0)
        {
            m_LTerme.Sort((MthTermeBase a, MthTermeBase b)=>
            {
                // Orders the children by culture-aware comparison of their printed forms.
                return string.Compare(a.Print(_signed), b.Print(_signed));
            });
        }

        /// <summary>
        /// True when this group is any ancestor of _trm, not only its direct parent.
        /// </summary>
        public bool IsAParent(MthTermeBase _trm)
        {
            bool b_Yes = false;
            MthTermeBase btm = _trm;
            while (btm.Parent != null)
            {
                if (btm.Parent == this)
                {
                    b_Yes = true;
                    break;
                }

                btm = btm.Parent;
            }

            return b_Yes;
        }

        /// <summary>
        /// Returns every direct child except _tr, and an empty list when _tr is not below this
        /// group. For a deeper descendant, all direct children are returned.
        /// </summary>
        public virtual List<MthTermeBase> GetBrother(MthTermeBase _tr)
        {
            List<MthTermeBase> l_Brothers = new List<MthTermeBase>();

            if (IsAParent(_tr))
            {
                for (int i = 0; i < this.LTerm.Count; i++)
                {
                    if (this.LTerm[i] != _tr)
                    {
                        l_Brothers.Add(this.LTerm[i]);
                    }
                }
            }
            return l_Brothers;
        }

        /// <summary>
        /// A group with one child or none counts as empty here.
        /// </summary>
        public virtual bool IsEmpty()
        {
            return m_LTerme.Count <= 1;
        }
        #endregion methods
        #region commands/queries
        protected internal override string Print_LL(int _signed, bool _pow = false)
        {
            bool b_Bracket = _signed > 0 || m_Parent != null;
            b_Bracket |= _pow && m_Pow != null;
            b_Bracket |= IsPow();
            b_Bracket |= m_ForceBracket;


            if(m_IsAFunction || (m_Parent != null && m_Parent.m_IsAFunction))
            {
                b_Bracket = false;
            }


            string s_ToPrint = "";
            if (_signed > 0)
            {
                s_ToPrint += MthTermesUtils.MthSignToString(m_Sign);
            }

            if (b_Bracket)
                s_ToPrint += "(";
            // Passes false for _sorted, so plain printing keeps insertion order.
            s_ToPrint += SortedPrint_LL(_signed, false, _pow);
            if (b_Bracket)
                s_ToPrint += ")";

            if (_pow && m_Pow != null)
            {
                s_ToPrint += "^" + m_Pow.Print_LL(_signed, _pow);
            }

            return s_ToPrint;
        }

        protected internal virtual string SortedPrint_LL(int _signed = 0, bool _sorted = true, bool _pow = false)
        {
            string s_ToPrint = "";

            return s_ToPrint;
        }


        /// <summary>
        /// The group's own m_Sign is left alone; negation is pushed down to each child.
        /// </summary>
        protected internal override void InverseSign()
        {
            for (int i = 0; i < m_LTerme.Count; i++)
            {
                m_LTerme[i].InverseSign();
            }
        }

        /// <summary>
        /// Each child gets depth + 1, and that repeats recursively through nested groups. Exponent
        /// terms are not renumbered.
        /// </summary>
        protected internal override void SetDepth(int _depth)
        {
            base.SetDepth(_depth);
            for (int i = 0; i < m_LTerme.Count; i++)
            {
                m_LTerme[i].SetDepth(_depth + 1);
            }
        }
        #endregion commands/queries
    }
}
