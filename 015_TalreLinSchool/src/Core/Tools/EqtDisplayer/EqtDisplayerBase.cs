/*
 * Base for showing an equation, holding inspector references to plus, minus and equal sign
 * objects. Compute and its overridable Compute_LL hook both have empty bodies.
 */
using TALRETRA.Math.Equation;
using UnityEngine;

namespace TalreLin.School.Core.Tools.EqtDisplayer
{
    public class EqtDisplayerBase : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_SignPlus;

        [SerializeField]
        protected GameObject m_SignMoins;

        [SerializeField]
        protected GameObject m_SignEqual;

        public void Compute(MthEquation _eqt)
        {

        }

        protected virtual void Compute_LL(MthEquation _eqt)
        {

        }
    }
}
