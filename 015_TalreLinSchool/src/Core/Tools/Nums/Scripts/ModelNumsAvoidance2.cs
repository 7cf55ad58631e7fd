/*
 * A drop spot beside a number model that rejects every drop it computes and keeps its box collider
 * sized to the model's integer value. Awake subscribes both handlers and sizes the collider once,
 * and OnDestroy removes them.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class ModelNumsAvoidance2 : DrageableSpot<ModelNumsAvoidance2>
    {
        [SerializeField] private ModelNums m_NMd;

        void Awake()
        {
            m_OnCompute += Compute;
            m_NMd.m_OnValueChange += ComputeColldider_LL;
            ComputeColldider_LL(m_NMd.IntValue);
        }

        void OnDestroy()
        {
            m_OnCompute -= Compute;
            m_NMd.m_OnValueChange -= ComputeColldider_LL;
        }


        public System.Action<ValuableBase> m_OnRjctVlb;
        public System.Action m_OnRjct;
        public System.Action<Touchable> m_OnRjctTch;

        private void Compute(ModelNumsAvoidance2 _mN)
        {
            Rejected();
            if (m_OnRjct != null)
                m_OnRjct();
            if (m_OnRjctVlb != null)
                m_OnRjctVlb(m_NMd);
            if (m_OnRjctTch != null)
                m_OnRjctTch(m_CurrentTch);
        }

        [SerializeField] private BoxCollider m_BxC;

        void ComputeColldider_LL(int _v)
        {
            // The box is one unit long per value, trimmed by 0.1, and starts at the origin: a
            // value of 3 gives size (0.9, 2.9, 1) centered at y 1.5.
            Vector3 _size = new Vector3(.9f, _v-.1f, 1);
            m_BxC.size = _size;
            m_BxC.center = new Vector3(0,_v*.5f,.5f);
        }
    }
}
