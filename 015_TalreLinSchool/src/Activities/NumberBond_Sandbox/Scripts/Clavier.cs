/*
 * Lays out a keyboard of numbered keys, each a ValuableBase whose value is its index in the list.
 * Start scales the keyboard to a share of the camera width. The SetRange methods show some keys
 * and hide the others with the "DoNotBounds" tag, then call Compute on both rows and the root.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.School.Activities.NumberBond_Sandbox.Scripts
{
	public class Clavier : MonoBehaviour
	{
		[SerializeField]
		private RendererAnchor m_Root;
		[SerializeField]
		private RendererAnchor m_LineUp;
		[SerializeField]
		private RendererAnchor m_LineDown;

		public float fillHRatio = 0.85F;

		[SerializeField]
		private List<Core.Valuables.Scripts.ValuableBase> m_LTouches = new List<Core.Valuables.Scripts.ValuableBase>();

		void Start()
		{
			for (int i = 0; i < m_LTouches.Count; ++i)
			{
				// Key i gets value i, so the first key is 0.
				m_LTouches[i].SetValue(i, 1000);
			}
			// Scale factor is fillHRatio times the camera width over the current render width:
			// 0.85 × 20 / 10 multiplies the scale by 1.7.
			this.transform.localScale = this.transform.localScale * (fillHRatio * Camera.main.OrthographicBounds().size.x / gameObject.BoundsRender(true).size.x);
			m_LineUp.Compute();
			m_LineDown.Compute();
			m_Root.Compute();
		}

		public void DestrucOnUup(GameObject _go)
		{
			// The object gets the same tag as hidden keys, is taken off its parent, and is
			// destroyed on the touch-up of the first Touchable found on it.
			_go.gameObject.tag = "DoNotBounds";
			GameObject go = _go;
			Touchable t = go.GetComponentRecu<Touchable>();
			go.transform.parent = null;
			t.m_TouchUp += delegate {
				Destroy(go);
			};
		}

		public void SetRange(int _max)
		{
			for (int i = 0; i < m_LTouches.Count; ++i)
			{
				m_LTouches[i].gameObject.SetActive(true);
				m_LTouches[i].gameObject.tag = "Untagged";
			}
			// _max is inclusive here: SetRange(5) keeps keys 0 to 5 shown.
			for (int i = _max + 1; i < m_LTouches.Count; ++i)
			{
				m_LTouches[i].gameObject.SetActive(false);
				m_LTouches[i].gameObject.tag = "DoNotBounds";
			}

			m_LineUp.Compute();
			m_LineDown.Compute();
			m_Root.Compute();
		}

		public void SetRange(int _min, int _max)
		{
			for (int i = 0; i < m_LTouches.Count; ++i)
			{
				m_LTouches[i].gameObject.SetActive(false);
				m_LTouches[i].gameObject.tag = "DoNotBounds";
			}
			// Here _max is exclusive: SetRange(2, 5) shows keys 2, 3 and 4.
			for (int i = _min; i < _max; ++i)
			{
				m_LTouches[i].gameObject.SetActive(true);
				m_LTouches[i].gameObject.tag = "Untagged";
			}

			m_LineUp.Compute();
			m_LineDown.Compute();
			m_Root.Compute();
		}
	}

}
