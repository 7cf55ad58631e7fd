/*
 * Keeps a removal count that Add and Remove step within 0..m_Max and that is shown in a TextMesh.
 * Compute asks the NumBox100 to remove that many, through either the legacy or the smart path.
 */
using System.Collections.Generic;
using UnityEngine;
namespace TalreLin.School.Core.Tools.Centinette
{
	public class Remover : MonoBehaviour
	{
        int m_CurrentValue;
        [SerializeField] int m_Max = 10;
        public bool m_SmartMode = false;

		public void SetsmartMode(bool _value) { m_SmartMode = _value; }


		[SerializeField] NumBox100 m_NB100;
		[SerializeField] TextMesh m_TextM;

        public int CurrentValue { get { return m_CurrentValue; } }
        /// <summary>
        /// Unlike Add_LL, this setter does not clamp.
        /// </summary>
        public void SetRMValue(int _value)
        {
            m_CurrentValue = _value;
            m_TextM.text = _value.ToString();
        }
        
		public void Add()
		{
			Add_LL(+1);
		}

		public void Remove()
		{
			Add_LL(-1);
		}

		void Add_LL(int _val)
        {
            // With m_Max = 10, Add at 10 stays 10 and Remove at 0 stays 0.
            m_CurrentValue = Mathf.Clamp(m_CurrentValue + _val, 0, m_Max);
            SetRMValue(m_CurrentValue);
        }

		public void Compute()
		{
			// On compute un peu de code legacy pour garder une compatibilité
			if (m_SmartMode == false)
			{
				m_NB100.Remove(m_CurrentValue);
			}
			else
			{
				m_NB100.Remove_Smart(m_CurrentValue);
			}
		}
	}
}
