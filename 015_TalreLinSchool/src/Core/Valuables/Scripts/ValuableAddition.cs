/*
 * Shows the value as an addition text such as '3 + 4' in one TextMesh prefab instance instead of
 * building quads.
 */
using UnityEngine;
using System;
namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableAddition : Valuable
    {
        public GameObject m_TextPrefab;
        public bool m_Double = false;
        public float m_Base = -1;
        protected override void Compute(float _Value)
        {
            // Clears on every compute, whatever m_ClearOnChange says.
            Clear();
            m_Value = _Value;

            string szAdd = GetSzAddition((decimal)m_Value);
            GameObject go = instantiator.InstantiatePrefab(m_TextPrefab);
            go.GetComponent<TextMesh>().text = szAdd;

            m_LChild.Add(go);
            this.SetParent(go);

            if (m_OnComputedLGO != null) m_OnComputedLGO(m_LChild);
            if (m_OnComputed != null) m_OnComputed();
        }

        private string GetSzAddition(decimal _value)
        {
            // a is a random 25 to 75 percent share rounded to decimalPrecision and b the exact
            // rest, so a + b equals the value; a positive m_Base fixes a, and m_Double sets both
            // to half, so 8 gives '4 + 4'.
            decimal a = Math.Round(_value * (decimal)UnityEngine.Random.Range(0.25f, 0.75f), decimalPrecision);
            decimal b = _value - a;
            if (m_Base > 0)
            {
                a = Math.Round((decimal)m_Base, decimalPrecision);
                b = _value - a;
            }
            if (m_Double)
            {
                a = b = Math.Round(_value * (decimal)0.5M, decimalPrecision);
            }
            return a.ToString() + " + " + b.ToString();
        }

        // === Valuable API

        public override void SetEquation(string _eqt, float _maxValue)
        {
            base.SetEquation(_eqt, _maxValue);

            // Also writes the equation into the first TextMesh found on this object or its
            // children.
            this.gameObject.GetComponentInChildren<TextMesh>().text = _eqt;
        }
    }
}
