/*
 * Holds the factors of a product and prints them joined by " * ", wrapped in parentheses when the
 * bracket flag is set and there is more than one factor.
 */
namespace TALRETRA.Math.Equation
{
    public class MthTermeGpMult : MthTermeGpBase
    {
        public MthTermeGpMult() : base() { }

        public MthTermeGpMult(bool _forceBracket) : this()
        {
            m_ForceBracket = _forceBracket;
        }

        public MthTermeGpMult(params MthTermeBase[] _termes) : this()
        {
            AddTerme(_termes);
        }

        /// <summary>
        /// Each child is cloned and re-added, so the copy owns new terms; the exponent and the
        /// bracket flag are copied too.
        /// </summary>
        public override MthTermeBase Clone()
        {
            var cloneGp = new MthTermeGpMult();

            for (int i = 0; i < m_LTerme.Count; i++)
            {
                cloneGp.AddTerme( m_LTerme[i].Clone());
            }

            if (m_Pow != null)
            {
                cloneGp.SetPow(m_Pow.Clone());
            }

            cloneGp.m_ForceBracket = m_ForceBracket;

            return cloneGp;
        }

        protected internal override void InverseSign()
        {
            // Negating a product flips only its first factor; an empty product is left as is.
            if (m_LTerme.Count > 0) { m_LTerme[0].InverseSign(); }
        }

        protected internal override string SortedPrint_LL(int _signed = 0, bool _sorted = true, bool _pow = false)
        {
            string lStr = "";

            var LVal = MthTermesUtils.ChildValue(this, _signed, _sorted, _pow);

            // A single factor is not bracketed, even with the flag set.
            if (m_ForceBracket && m_LTerme.Count > 1) { lStr += "("; }
            for (int i = 0; i < LVal.Count; i++)
            {
                lStr += LVal[i];
                if (i + 1 < LVal.Count) { lStr += " * "; }
            }
            if (m_ForceBracket && m_LTerme.Count > 1) { lStr += ")"; }


            return lStr;
        }
    }

}
