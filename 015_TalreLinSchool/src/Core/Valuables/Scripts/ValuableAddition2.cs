/*
 * Shows the value as m_NbrDigit child valuables made from m_VlbPrefab, with box colliders removed,
 * packed under one object named after the value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableAddition2 : Valuable
    {
        public int m_NbrDigit = 2;
        public float m_PckScl = 1f;
        public ValuableBase m_VlbPrefab;
        protected override void Compute(float _Value)
        {
            Clear();
            m_Value = _Value;
            // The whole addition is a single entry in m_LChild.
            GameObject go = CreateAdd(_Value, m_NbrDigit);

            m_LChild.Add(go);
            this.SetParent(go);

            if (m_OnComputedLGO != null) m_OnComputedLGO(m_LChild);
            if (m_OnComputed != null) m_OnComputed();
        }

        private GameObject CreateAdd(float _value, int _digit)
        {
            GameObject goAdd = new GameObject(_value.ToString());

            // All parts but the last get the rounded average and the last takes the rest, so the
            // parts add up to the rounded value; 10 over 3 parts gives 3, 3, 4.
            int moy = Mathf.RoundToInt(_value / _digit);
            ValuableBase valuable = null;

            List<GameObject> lGo = new List<GameObject>();
            for (int i = 0; i < _digit - 1; i++)
            {
                valuable = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
                valuable.SetValue(moy);
                valuable.transform.parent = goAdd.transform;
                valuable.gameObject.DestroyAll<BoxCollider>();
                lGo.Add(valuable.gameObject);
            }

            valuable = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
            valuable.SetValue(Mathf.RoundToInt(_value - (moy * (_digit - 1))));
            valuable.transform.parent = goAdd.transform;
            valuable.gameObject.DestroyAll<BoxCollider>();
            lGo.Add(valuable.gameObject);

            // Packing runs after every part is parented, so it arranges the complete set.
            new Packer() { m_SclCol = m_PckScl, m_FitScale = false }.Pack_LL(lGo);

            return goAdd;
        }
    }
}
