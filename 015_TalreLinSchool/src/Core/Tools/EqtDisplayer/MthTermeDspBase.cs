using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.EqtDisplayer
{
    /// <summary>
    /// Affichange d'un Terme
    /// Un Terme peut etre avec ou sans signe
    /// </summary>
    public class MthTermeDspBase : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Sign;

        /// <summary>
        /// Shows one term, optionally with a sign; m_LTrm holds the objects built for the term.
        /// </summary>
        [SerializeField]
        private RendererAnchor m_Root;

        protected List<GameObject> m_LTrm = new List<GameObject>();

        /// <summary>
        /// Hook for subclasses to lay out the given objects; the base does nothing.
        /// </summary>
        protected virtual void Compute_LL(List<GameObject> _LGO)
        {

        }
    }
}
