/*
 * Lets term collections treat two terms as equal when MthTermesUtils.Compare returns 1, and hashes
 * each term by its printed text.
 */
using System.Collections.Generic;
using TALRETRA.Math.Equation;

public class MthTermeComparer : IEqualityComparer<MthTermeBase>
{
    public bool Equals(MthTermeBase _Trm1, MthTermeBase _Trm2)
    {
        return MthTermesUtils.Compare(_Trm1, _Trm2) == 1;
    }

    public int GetHashCode(MthTermeBase _trm)
    {
        return _trm.Print().GetHashCode();    
    }
}
