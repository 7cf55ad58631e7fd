using UnityEngine;
using TALRETRA.Math.Equation;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace TalreLin.School.Core.Tools.EqtDisplayer
{
    public class EqtDspInLine : EqtDisplayerBase
    {
        protected override void Compute_LL(MthEquation _eqt)
        {

        }
    }
}
