/*
 * A sine function group whose children form the argument, printed as "sin(" plus the children
 * joined with " + " and a closing ")", so children x and 1 give "sin(x + 1)".
 */
using UnityEngine;

namespace TALRETRA.Math.Equation
{
    public class MthTermeSinus : MthTermeGpBase
    {
        public MthTermeSinus() : base() { m_IsAFunction = true; }

        public MthTermeSinus(params MthTermeBase[] _termes) : this()
        {
            m_IsAFunction = true;
            AddTerme(_termes);
        }

        public override MthTermeBase Clone()
        {
            // The copy gets a clone of each child and of the exponent.
            var cloneGp = new MthTermeSinus();

            for (int i = 0; i < m_LTerme.Count; i++)
            {
                cloneGp.AddTerme( m_LTerme[i].Clone());
            }

            if (m_Pow != null)
            {
                cloneGp.SetPow(m_Pow.Clone());
            }

            return cloneGp;
        }

        /// <summary>
        /// Emptiness is judged by the child count alone.
        /// </summary>
        public override bool IsEmpty() { return m_LTerme.Count == 0; }

        protected internal override string SortedPrint_LL(int _signed = 0, bool _sorted = true, bool _pow = false)
        {
            var Value = "sin(";

            var LVal = MthTermesUtils.ChildValue(this, _signed, _sorted, _pow);

            for (int i = 0; i < LVal.Count; i++)
            {
                Value += LVal[i];
                if (i + 1 < LVal.Count) { Value += " + "; }
            }
            Value += ")";

            return Value;
        }
    }
}
