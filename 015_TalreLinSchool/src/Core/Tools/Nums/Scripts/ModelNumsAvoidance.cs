/*
 * Refuses drops on a number-model spot: each time the base spot raises its compute event, a spot
 * that is unparented or whose parent is tagged "Nums" rejects and tells its listeners.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class ModelNumsAvoidance : DrageableSpot<ModelNums>
    {
        [SerializeField] private ModelNums m_NMd;

        void Awake()
        {
            m_OnCompute += Compute;
        }

        public System.Action<ValuableBase> m_OnRjctVlb;
        public System.Action m_OnRjct;
        public System.Action<Touchable> m_OnRjctTch;

        private void Compute(ModelNums _mN)
        {
            if (this.transform.parent == null || this.transform.parent.tag == "Nums")
            {
                // Rejected runs first, then the three callbacks fire in a fixed order, each
                // skipped when unset.
                Rejected();
                if (m_OnRjct != null)
                    m_OnRjct();
                if (m_OnRjctVlb != null)
                    m_OnRjctVlb(m_NMd);
                if (m_OnRjctTch != null)
                    m_OnRjctTch(m_CurrentTch);
            }
        }
    }
}
