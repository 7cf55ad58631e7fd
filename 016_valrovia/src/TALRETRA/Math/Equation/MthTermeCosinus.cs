/*
 * Function node that prints its children as cos(a + b). It is flagged as a function, so group
 * printing adds no extra brackets around it or around its direct children. Clone copies the
 * children and the exponent deeply.
 */
using System.Collections.Generic;
using TALRETRA.Math.Equation;

namespace TALRETRA.Math.Equation
{
    public class MthTermeCosinus : MthTermeGpBase
    {
        #region attributes
        #endregion attributes
        #region ctor/dtor

        public MthTermeCosinus()
        {
            m_IsAFunction = true;
        }

        public MthTermeCosinus(params MthTermeBase[] _termes)
        {
            m_IsAFunction = true;
            AddTerme(_termes);
        }
        #endregion ctor/dtor
        #region methods
        public override MthTermeBase Clone()
        {
            MthTermeCosinus _clone = new MthTermeCosinus();

            for (int i = 0; i < m_LTerme.Count; i++)
            {
                _clone.AddTerme(m_LTerme[i].Clone());
            }

            if (m_Pow != null)
            {
                _clone.SetPow(m_Pow.Clone());
            }

            return _clone;
        }

        /// <summary>
        /// Empty only with no children, whereas the base group also treats a single child as empty.
        /// </summary>
        public override bool IsEmpty()
        {
            return m_LTerme.Count == 0;
        }

        #endregion methods
        #region commands/queries
        protected internal override string SortedPrint_LL(int _signed = 0, bool _sorted = true, bool _pow = false)
        {
            string s_ToPrint = "cos(";

            // Children are joined with " + ", and each child's sign comes from the string
            // ChildValue returns for it.
            List<string> l_lstr = MthTermesUtils.ChildValue(this, _signed, _sorted, _pow);
            for (int i = 0; i < l_lstr.Count; i++)
            {
                s_ToPrint += l_lstr[i];
                if (i + 1 < l_lstr.Count)
                {
                    s_ToPrint += " + ";
                }
            }

            s_ToPrint += ")";

            return s_ToPrint;
        }
        #endregion commands/queries
    }

}
