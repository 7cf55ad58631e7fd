/*
 * Holds a single text object that can later show a label or texture. Compute(float) creates it
 * with empty text and raises the callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Valuables.Scripts
{
	public class ValuableMatchMaking : Valuable
    {
        public GameObject m_TextPrefab;
        private TextMesh m_Text;
        
        /// <summary>
        /// Uses m_Text from Compute(float), so that must run first; the font size is fixed at 30.
        /// </summary>
        public void Compute(string _Text)
        {
            m_Text.text = _Text;
            m_Text.fontSize = 30;
        }

        public void Compute(Texture2D texture2D = null)
        {
            // Replaces the first texture slot, so m_LTex must already have an element.
            m_LTex[0] = texture2D;
            CreateObj(0, 1f);
        }

        protected override void Compute(float _Value)
		{
			Clear ();
			
			m_Value = _Value;
			
			GameObject go = instantiator.InstantiatePrefab (m_TextPrefab);
			
			m_LChild.Add(go);
			SetParent(go);
			
			m_Text = go.GetComponent<TextMesh>();
			m_Text.text = string.Empty;
			
			if (m_OnComputedLGO != null) {
				m_OnComputedLGO(m_LChild);
			}
			
			if (m_OnComputed != null) {
				m_OnComputed();
			}
		}
    }
}
