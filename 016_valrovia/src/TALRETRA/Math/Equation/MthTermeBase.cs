/*
 * Abstract node that every term of the expression tree derives from. It holds a sign, an optional
 * exponent term, the parent group and a depth. An exponent has no parent and points back to its
 * base through m_PowRoot, while children of a group hold their parent and a depth one greater than
 * it. Printing goes through the virtual Print_LL; the base version returns an empty string and
 * Clone returns null, so concrete types override them.
 */
using TALRETRA.Utils;

namespace TALRETRA.Math.Equation
{
    public abstract class MthTermeBase : ICloneable<MthTermeBase>
    {
        #region attributes
        /// <summary>
        /// Protected internal so that the group classes can rewire the parent, exponent root and
        /// depth links of other terms directly.
        /// </summary>
        protected internal MthSign m_Sign = MthSign.POSITIV;

        protected internal MthTermeBase m_Pow = null;

        protected internal MthTermeGpBase m_Parent = null;

        /// <summary>
        /// Set only on a term that is serving as another term's exponent; it points back to that
        /// base.
        /// </summary>
        protected internal MthTermeBase m_PowRoot = null;

        /// <summary>
        /// Depth is 0 for a root or an exponent; parents set it through SetDepth when they adopt a
        /// term.
        /// </summary>
        protected internal int m_Depht = 0;

        protected internal bool m_PowGetSigned = false;
        #endregion attributes
        #region ctor/dtor
        protected MthTermeBase()
        { }
        #endregion ctor/dtor
        #region methods

        public MthSign Sign
        {
            get { return m_Sign; }
        }

        public MthTermeBase Pow
        {
            get { return m_Pow; }
        }

        public MthTermeGpBase Parent
        {
            get { return m_Parent; }
        }

        public MthTermeBase PowRoot
        {
            get { return m_PowRoot; }
        }

        public int Depth
        {
            get { return m_Depht; }
        }

        public int Index
        {
            get { return GetIndex(); }
        }


        public virtual MthTermeBase Clone()
        {
            return null;
        }

        /// <summary>
        /// Returns 0 when there is no parent, and -1 when the parent's list does not hold this
        /// term.
        /// </summary>
        protected internal virtual int GetIndex()
        {
            int i_Index = 0;

            if (m_Parent != null)
            {
                i_Index = m_Parent.IndexOf(this);
            }

            return i_Index;
        }

        /// <summary>
        /// Calls InverseSign only when the sign that MthTermesUtils.ComputeSign works out for this
        /// term differs from the requested one.
        /// </summary>
        public void SetSign(MthSign _sign)
        {
            if (MthTermesUtils.MthIntToSign(MthTermesUtils.ComputeSign(this)) != _sign)
            {
                InverseSign();
            }
        }

        /// <summary>
        /// A leaf toggles its own sign; groups override this to flip their children instead.
        /// </summary>
        protected internal virtual void InverseSign()
        {
            if (m_Sign == MthSign.POSITIV)
            {
                m_Sign = MthSign.NEGATIV;
            }
            else
            {
                m_Sign = MthSign.POSITIV;
            }
        }

        public virtual string SortedPrint()
        {
            string s_ToPrint = SortedPrint(0, false);
            return s_ToPrint;
        }

        /// <summary>
        /// At this level sorted and plain printing are identical; groups override this to print
        /// their children in sorted order.
        /// </summary>
        public virtual string SortedPrint(int _signed = 0, bool _pow = false)
        {
            string s_ToPrint = Print_LL(_signed, _pow);
            return s_ToPrint;
        }

        public virtual string Print(int _signed = 0, bool _pow = false)
        {
            string s_ToPrint = Print_LL(_signed, _pow);
            return s_ToPrint;
        }

        /// <summary>
        /// Climbs the parent links. An exponent has no parent, so the climb stops at the exponent
        /// rather than at its base.
        /// </summary>
        public MthTermeBase GetRoot()
        {
            MthTermeBase btm = this;
            while (btm.m_Parent != null)
            {
                btm = btm.m_Parent;
            }
            return btm;
        }

        public bool IsPow()
        {
            return m_PowRoot != null;
        }

        /// <summary>
        /// Detaches any previous exponent by clearing its root link and resetting its depth to 0.
        /// The new exponent is removed from any group, left without a parent and linked back to
        /// this term. Returns this for chaining.
        /// </summary>
        public MthTermeBase SetPow(MthTermeBase _tr)
        {
            if (m_Pow != null)
            {
                m_Pow.m_PowRoot = null;
                m_Pow.SetDepth(0);
            }

            if (_tr.m_Parent != null)
            {
                _tr.m_Parent.RemoveTerme(_tr);
            }
            _tr.m_Parent = null;
            m_Pow = _tr;
            _tr.SetDepth(0);
            _tr.m_PowRoot = this;

            return this;
        }

        public string Info()
        {
            string SignStr = m_Sign == MthSign.POSITIV ? "+" : "-";
            // Multi-line debug text showing type, value with and without sign, depth, parent and
            // exponent.
            return string.Format("Type : {0} \n Value : {1} \n Sign : {2} \n ValueSigned : {3} \n Depht : {4} \n Parent : {5} \n Pow : {6}", this.GetType().ToString(), this.Print(-1, false), SignStr, this.Print(1, false), m_Depht, m_Parent == null ? "null" : m_Parent.Print(-1, false), m_Pow == null ? "null" : m_Pow.Print(-1, false));
        }
        #endregion methods
        #region commands/queries

        protected internal virtual void SetDepth(int _depth)
        {
            m_Depht = _depth;
        }

        protected internal virtual string Print_LL(int _signed = 0, bool _pow = false)
        {
            string s_ToPrint = "";
            return s_ToPrint;
        }

        #endregion commands/queries
    }
}
