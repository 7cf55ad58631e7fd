/*
 * Card showing one pending step value, with the minus sign shown for negative values and the plus
 * sign for zero or positive ones.
 */
using UnityEngine;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class SequenceValue : MonoBehaviour
    {
        [SerializeField] private TextMesh m_TextMesh;
        [SerializeField] private GameObject m_Moins, m_Plus;
        private int m_Value;

        public int Value
        {
            get { return m_Value; }
        }

        public void SetValue(int _value)
        {
            m_Value = _value;
            m_TextMesh.text = m_Value.ToString();
            m_Moins.SetActive(m_Value < 0);
            m_Plus.SetActive(m_Value >= 0);
        }
    }
}
