/*
 * Groups the terms of a subtraction, deep-cloning its children and exponent and printing the
 * children's texts joined by " - ", so children a, b, c print as "a - b - c".
 */
namespace TALRETRA.Math.Equation
{
    public class MthTermeGpSub : MthTermeGpBase
    {
        public MthTermeGpSub() : base() { }
        public MthTermeGpSub(params MthTermeBase[] _termes) : this()
        {
            AddTerme(_termes);
        }

        public override MthTermeBase Clone()
        {
            var cloneGp = new MthTermeGpSub();

            // Each child is cloned and added through AddTerme, so the copy owns its own terms.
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

        protected internal override string SortedPrint_LL(int _signed = 0, bool _sorted = true, bool _pow = false)
        {
            string lStr = "";

            var LVal = MthTermesUtils.ChildValue(this, _signed, _sorted, _pow);

            for (int i = 0; i < LVal.Count; i++)
            {
                lStr += LVal[i];
                if (i + 1 < LVal.Count) { lStr += " - "; }
            }

            return lStr;
        }
    }

}
