/*
 * Sum group, used as the type of both equation members. It prints its children joined with " + "
 * and deep-copies its children and exponent when cloned.
 */
using System.Collections.Generic;

namespace TALRETRA.Math.Equation
{
    public class MthTermeGpAdd : MthTermeGpBase
    {
        #region attributes
        #endregion attributes
        #region ctor/dtor
        public MthTermeGpAdd()
        {

        }

        public MthTermeGpAdd(params MthTermeBase[] _termes)
        {
            AddTerme(_termes);
        }
        #endregion ctor/dtor
        #region methods
        public override MthTermeBase Clone()
        {

            MthTermeGpAdd _clone = new MthTermeGpAdd();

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

        #endregion methods
        #region commands/queries
        protected internal override string SortedPrint_LL(int _signed = 0, bool _sorted = true, bool _pow = false)
        {
            string s_ToPrint = "";
            // Passing _sorted through lets Print keep insertion order while SortedPrint asks
            // ChildValue for the sorted order.
            List<string> l_lstr = MthTermesUtils.ChildValue(this, _signed, _sorted, _pow);
            for (int i = 0; i < l_lstr.Count; i++)
            {
                s_ToPrint += l_lstr[i];
                if (i + 1 < l_lstr.Count)
                {
                    s_ToPrint += " + ";
                }
            }

            return s_ToPrint;
        }
        #endregion commands/queries
    }
}
