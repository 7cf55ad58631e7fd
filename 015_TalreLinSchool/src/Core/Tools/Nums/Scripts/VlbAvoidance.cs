/*
 * Keeps an avoidance box collider matched to a valuable, refitting it each time the valuable's
 * value changes; the subscription made in Awake is removed in OnDestroy.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class VlbAvoidance : GoAvoidance
    {
		// _____________PUBLIC
		// Property
		// Accessor
		// _____________SERIALIZE
        [SerializeField] private float m_Fct = 1;
        [SerializeField] Valuables.Scripts.ValuableBase m_Vlb;
        [SerializeField] private BoxCollider m_BxCol;
        [SerializeField] private Vector3 m_ForcedSize = Vector3.zero;
		// _____________FIELD
		// _____________PROTECTED
		// _____________PRIVATE
		// _____________METHOD
		// _____________PUBLIC
        // _____________MONOBEHAVIOUR
        void Awake()
        {
            m_Vlb.m_OnValueChange += RecomputeCollider;
        }
        void OnDestroy()
        {
            m_Vlb.m_OnValueChange -= RecomputeCollider;
        }
        private void RecomputeCollider(int _value)
        {
            // A nonzero forced size wins outright. Otherwise FitWithRenderer fits the box to the
            // valuable's object and the size is scaled on all three axes, so a factor of 1.2 turns
            // (2, 3, 1) into (2.4, 3.6, 1.2).
            if (m_ForcedSize != Vector3.zero)
            {
                m_BxCol.size = m_ForcedSize;
                return;
            }
            m_BxCol.FitWithRenderer(m_Vlb.transform.gameObject, 1);
            m_BxCol.size *= m_Fct;
        }
		// _____________PROTECTED
        // _____________PRIVATE
    }
}
