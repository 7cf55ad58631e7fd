/*
 * Shows a number as a card. SetValue spawns a VlbCartonEclair child from the m_VlbC prefab, gives
 * it the value, computes a RendererAnchor on it and fits the box collider around it.
 * ChangeGapBetweencards and ComputeCollider both work on that child, so SetValue must run before
 * either of them.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.Square100Blitz_Quiz.Scripts
{
    public class Carton : Valuable
    {
        [SerializeField]
        private VlbCartonEclair m_VlbC;
        [SerializeField]
        private BoxCollider m_BxCol;

        private VlbCartonEclair m_VlbCInstance;

        public override void SetValue(float _value, float _valueMax = 1000)
        {
            if (m_ClearOnChange)
                Clear();
            m_Value = _value;

            // Every call spawns a new display, and m_VlbCInstance keeps only the newest one.
            m_VlbCInstance = instantiator.InstantiatePrefabForComponent<VlbCartonEclair>(m_VlbC);
            m_VlbCInstance.transform.parent = transform;
            m_VlbCInstance.transform.localScale = Vector3.one;
            m_VlbCInstance.SetValue(_value, _valueMax);

            instantiator.InstantiateComponent<RendererAnchor>(m_VlbCInstance.gameObject).Compute();
            m_BxCol.FitWithRenderer(m_VlbCInstance.gameObject);
        }

        public void ChangeGapBetweencards(float _gap)
        {
            m_VlbCInstance.ChangeGapBetweencards(_gap);
        }

        /// <summary>
        /// Refits the collider to the renderer, then scales its size per axis; for example, size
        /// (2, 1, 0.5) with _scl (1, 2, 1) becomes (2, 2, 0.5).
        /// </summary>
        public void ComputeCollider(Vector3 _scl)
        {
            m_BxCol.FitWithRenderer(m_VlbCInstance.gameObject);

            var v = m_BxCol.size;
            v.x *= _scl.x;
            v.y *= _scl.y;
            v.z *= _scl.z;
            m_BxCol.size = v;
        }
    }
}
