/*
 * Shows a value as a short arithmetic prompt with a blank in a single text object. Compute
 * rebuilds the text child, picks addition or subtraction at random and raises the computed
 * callbacks.
 */
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableEqt : Valuable
    {
        public GameObject m_TextPrefab;

        protected override void Compute(float _Value)
        {
            Clear();
            m_Value = _Value;

            string eqt = GetEqt(IntValue);
            GameObject go = instantiator.InstantiatePrefab(m_TextPrefab);

            go.GetComponent<TextMesh>().text = eqt;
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

        private string GetEqt(int _value)
        {
            // Random.Range with ints excludes 10, so 5 to 9 of 0 to 9 choose addition, about half
            // the time.
            if (Random.Range(0, 10) > 4)
                return GetEqtAddtion(_value);

            return GetEqtSoustraction(_value);
        }

        private string GetEqtAddtion(int _Value)
        {
            // The total is the value scaled by 1.1 to 2.5, rounded up and capped at m_ValueMax:
            // for 10 and factor 1.5 the text is "5 + ... = 15".
            int val = Mathf.Min((int)m_ValueMax, Mathf.CeilToInt(_Value * Random.Range(1.1f, 2.5f)));
            
            return Mathf.RoundToInt(val - _Value) + " + ... = " + val;
        }

        private string GetEqtSoustraction(float _value)
        {
            // For 10 and factor 1.5, val is 15 and val2 is 5, giving "15 - ... = 5".
            int val = Mathf.Min((int)m_ValueMax, Mathf.CeilToInt(_value * Random.Range(1.1f, 2.1f)));
            int val2 = Mathf.RoundToInt(val - _value);
            return (val)+ " - ... = " + (val2);
        }
    }
}
