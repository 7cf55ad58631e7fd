/*
 * Turns a measurement expression into a numeric value with m_MeasurementOperationCalculator and
 * m_UnitSystem. SetEquation stores the result through SetValue, then puts the original expression,
 * not the number, into the text. Compute only creates the empty text object and raises the
 * callbacks.
 */
using Humanizer;
using UnityEngine;
using TalreLin.UnitSystem;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableMeasurement : Valuable
    {
        public GameObject m_TextPrefab;
        public bool m_Double;
        public MeasurementOperationCalculator m_MeasurementOperationCalculator;
        public string m_UnitSystem;

        public float m_Base = -1;

        protected override void Compute(float _Value)
        {
            Clear();
            m_Value = _Value;

            GameObject go = instantiator.InstantiatePrefab(m_TextPrefab);

            m_LChild.Add(go);
            SetParent(go);

            if (m_OnComputedLGO != null)
            {
                m_OnComputedLGO(m_LChild);
            }

            if (m_OnComputed != null)
            {
                m_OnComputed();
            }
        }

        public override void SetEquation(string _eqt, float _maxValue)
        {
            float value = m_MeasurementOperationCalculator.CalculateMeasurementOperation(_eqt, m_UnitSystem);
            
            SetValue(value);
            
            // Writes to the first TextMesh found under this object, after SetValue has run.
            gameObject.GetComponentInChildren<TextMesh>().text = _eqt;
        }
    }
}
