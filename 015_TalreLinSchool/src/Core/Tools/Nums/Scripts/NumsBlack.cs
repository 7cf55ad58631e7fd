/*
 * Shows a rod by placing fixed renderers instead of building cube segments: Compute_LL is
 * overridden to position up, middle, down and unit pieces for m_Value.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
	public class NumsBlack : Nums
	{
		[SerializeField] private Renderer m_Up;
		[SerializeField] private Renderer m_Mid;
		[SerializeField] private Renderer m_Down;
		[SerializeField] private Renderer m_Unit;
		private void ComputeRnd(float _value) 
		{
			// For 4: down at y 0.5, middle centred at 2 with height 4 and its texture tiled 4
			// times, up at 3.5.
			if (_value > 1)
			{
				m_Up.gameObject.SetActive(true);
				m_Mid.gameObject.SetActive(true);
				m_Down.gameObject.SetActive(true);
				m_Unit.gameObject.SetActive(false);

				float value = _value - 1;
				m_Down.transform.localPosition = Vector3.zero + new Vector3(0, 0.5f, 0);
				m_Mid.transform.localPosition = new Vector3(0, value * 0.5f + 0.5f, 0);
				m_Mid.transform.localScale = new Vector3(1, _value, 1);
				m_Up.transform.localPosition = new Vector3(0, value + 0.5f, 0);
                m_Mid.GetMat().mainTextureScale = new Vector2(1,_value);
            }
		    
		    else if (_value == 1) 
		    {
		        m_Up.gameObject.SetActive(false);
		        m_Mid.gameObject.SetActive(false);
		        m_Down.gameObject.SetActive(false);
		        m_Unit.gameObject.SetActive(true);
		        m_Unit.transform.localPosition = new Vector3(0, 0.5f, 0);		        
		    }
		    else
		    {
		        m_Up.gameObject.SetActive(false);
		        m_Mid.gameObject.SetActive(false);
		        m_Down.gameObject.SetActive(false);
		        m_Unit.gameObject.SetActive(false);		        
		    }
		}

		

		/// <summary>
		/// Clear is not called here, so no segment cubes, collider resize or plus signs are
		/// produced.
		/// </summary>
		protected override void Compute_LL()
        {
            ComputeRnd(m_Value);
        }		
	}
}
