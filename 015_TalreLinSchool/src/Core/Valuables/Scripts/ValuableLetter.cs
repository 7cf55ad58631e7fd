/*
 * Shows a value written out in words with Humanizer's ToWords in one text object, rebuilt on each
 * Compute, which then raises the computed callbacks. The value is rounded first, and
 * Mathf.RoundToInt rounds halves to even, so 2.5 is shown as "two".
 */
using Humanizer;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableLetter : Valuable
    {
        public GameObject m_TextPrefab;

        protected override void Compute(float _value)
        {
            Clear();
            m_Value = _value;
            
            string val = Mathf.RoundToInt(_value).ToWords();
            GameObject go = instantiator.InstantiatePrefab(m_TextPrefab);
            go.GetComponent<TextMesh>().text = val;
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
    }
}
