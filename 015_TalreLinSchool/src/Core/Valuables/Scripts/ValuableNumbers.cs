/*
 * Shows a value as text, with a tinted copy on the XRay layer and an optional background. Compute
 * builds a root named after the value holding both text objects, shrinks them for long numbers,
 * adds the background and its X-ray copy if m_DisplayBack is set, then raises the computed
 * callbacks.
 */
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Valuables.Scripts
{
	public class ValuableNumbers : Valuable {
		[SerializeField]
		private GameObject m_TextPrefab;
		[SerializeField]
		private GameObject m_Back;
		[SerializeField]
		private GameObject m_BackXray;
		[SerializeField]
		private GameObject m_BackGO;
		[SerializeField]
		private GameObject m_BackGOXray;
	    [SerializeField]
	    private int fontSize = 250;

        [SerializeField]
		private Color m_XrayTextColor;
		
		[SerializeField]
		private bool m_DisplayBack;

		private void ComputeBack (Transform _root)
		{
			m_BackGO = instantiator.InstantiatePrefab(m_Back);
			m_BackGO.transform.parent = _root;
			m_BackGO.transform.localPosition = new Vector3(0,0,.01f);
			// The back is already a child of _root here, so with two text objects childCount is 3
			// and the scale is (3 - 1) * 2.5 = 5.
			m_BackGO.transform.localScale = Vector3.one * ((_root.childCount - 1) * 2.5f);
			int digitCnt = DigitUtil.GetDigitCount(Mathf.RoundToInt(m_Value));

			CreateXRayBack();
		}

		private void ComputeTextSize(Transform text, Transform textMXRay)
		{
			int digitCnt = DigitUtil.GetDigitCount(Mathf.RoundToInt(m_Value));

			if (digitCnt > 2) {
				// Three or more digits shrink both texts by 0.1 per extra digit: 4 digits give 0.8
				// - 0.2 = 0.6.
				text.transform.localScale = textMXRay.transform.localScale = Vector3.one * ((0.8f - (0.1f * (digitCnt - 2))));
			}
		}

		private void CreateXRayBack()
		{
			m_BackGOXray = instantiator.InstantiatePrefab(m_BackXray);
			// Copies the position and scale of m_BackGO, so ComputeBack must create it first.
			m_BackGOXray.transform.parent = m_BackGO.transform.parent;
			m_BackGOXray.transform.localPosition = m_BackGO.transform.localPosition;
			m_BackGOXray.transform.localScale = m_BackGO.transform.localScale;
			m_BackGOXray.name += "_XRay";
			m_BackGOXray.layer = LayerMask.NameToLayer("XRay");
		}
		
		protected override void Compute(float _Value)
		{
			Clear ();
			
			m_Value = _Value;

			// The float's ToString is shown as is, so 3.5 shows as "3.5".
			string val = _Value.ToString();
            
			GameObject root = new GameObject (m_Value.ToString());
			root.transform.parent = transform;
			root.transform.localPosition = Vector3.zero;
			root.transform.localScale = Vector3.one;
			
			GameObject go = instantiator.InstantiatePrefab(m_TextPrefab);
			GameObject goX = instantiator.InstantiatePrefab(m_TextPrefab);
			TextMesh tm = go.GetComponent<TextMesh> ();
			TextMesh tmx = goX.GetComponent<TextMesh> ();
			tm.text = val;
			tm.fontSize = fontSize;
			tmx.text = val;
			tmx.fontSize = fontSize;
			tmx.color = m_XrayTextColor;
			go.transform.parent = root.transform;
			goX.transform.parent = root.transform;
			go.transform.localPosition = Vector3.zero;
			// The X-ray copy sits one unit in front of the normal text.
			goX.transform.localPosition = new Vector3(0,0,-1);
			go.transform.localScale = Vector3.one;
			goX.transform.localScale = Vector3.one;
			goX.layer = LayerMask.NameToLayer("XRay");
			goX.name += "_Xray";
			m_LChild.Add(root);

			ComputeTextSize (go.transform, goX.transform);
			
			if (m_DisplayBack)
			{
				ComputeBack (root.transform);
			}
			
			if (m_OnComputedLGO != null) {
				m_OnComputedLGO(m_LChild);
			}
			
			if (m_OnComputed != null) {
				m_OnComputed();
			}
		}
	}
}
