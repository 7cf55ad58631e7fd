/*
 * Debounces the remove button: a press hides the visual and runs Remover.Compute, presses are
 * ignored while it is hidden, and Update shows it again after 0.3 s.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Centinette
{
	public class RemoverButton : MonoBehaviour
	{
		[SerializeField] Remover m_Remover;
		[SerializeField] SpriteRenderer m_ButtonVisual;

		float m_Delay = 0.3f;
		float m_TimeClick;

		void Update()
		{
			if (m_ButtonVisual.enabled == false && Time.time > m_TimeClick + m_Delay)
			{
				m_ButtonVisual.enabled = true;
				m_TimeClick = Time.time;
			}
		}

		public void OnPointerDown()
		{
			if (m_ButtonVisual.enabled == true)
			{
				m_ButtonVisual.enabled = false;
				m_TimeClick = Time.time;
				m_Remover.Compute();
			}
		}
	}
}
