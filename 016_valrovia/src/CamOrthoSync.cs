/*
 * Keeps an object's scale proportional to the main camera's orthographic size, against a reference
 * size and scale captured by Init. Only the flagged axes scale, by default x and y. Optionally,
 * AdaptToScreen multiplies the reference scale by the factor that BoundsContainsBounds reports
 * when the object's bounds are not contained in the camera's. Init must run before LateUpdate
 * because it sets the divisor.
 */
using UnityEngine;
public class CamOrthoSync : MonoBehaviour
{
	public Vector3 m_ScaleOri = Vector3.zero;
	public Vector3 m_ForceScaleOri = Vector3.zero;
	public float m_ForcedOri;
	public bool m_Scale = true;
	public bool m_X = true;
	public bool m_Y = true;
	public bool m_Z = false;
	public bool m_AdapToScreen = false;
	public bool m_RecursBounds = true;
	public bool m_Colliderbounds = true;
	float m_OrthoSizeOri;
	public GameObject m_GOTOBounds;

	void Start ()
	{
		Init();
	}
	public void Init()
	{
		if (m_GOTOBounds == null)
			m_GOTOBounds = gameObject;
		// A zero m_ForceScaleOri, like a zero m_ForcedOri below, means unset, so the current value
		// is captured instead.
		if (m_ForceScaleOri == Vector3.zero)
			m_ScaleOri = transform.localScale;
		else
			m_ScaleOri = m_ForceScaleOri;
		m_OrthoSizeOri = Camera.main.orthographicSize;
		if (m_ForcedOri != 0)
			m_OrthoSizeOri = m_ForcedOri;
	}
	/// <summary>
	/// Unity also calls Reset in the editor when the component is added or reset.
	/// </summary>
	public void Reset()
	{
		m_ScaleOri = Vector3.zero;
		m_ForceScaleOri = Vector3.zero;
		m_OrthoSizeOri = 0;
	  
	}
	void LateUpdate ()
	{
		if (m_Scale)
			UpdateScale();
		if (m_AdapToScreen)
			AdaptToScreen();
	}
	public void UpdateScale()
	{
		// With reference size 5 and current size 10 the factor is 2, so a reference scale of
		// (1,1,1) becomes (2,2,1) with the default flags.
		var factor = Camera.main.orthographicSize / m_OrthoSizeOri;
		Vector3 newScale = factor * m_ScaleOri;
		newScale.x = m_X ? factor * m_ScaleOri.x : m_ScaleOri.x;
		newScale.y = m_Y ? factor * m_ScaleOri.y : m_ScaleOri.y;
		newScale.z = m_Z ? factor * m_ScaleOri.z : m_ScaleOri.z;
		if (newScale != transform.localScale)
			transform.localScale = newScale;

	}
	public void AdaptToScreen()
	{
		
		var factor = 1f;
		var bounds = new Bounds();
		if (m_Colliderbounds)
		bounds = m_GOTOBounds.BoundsCollider(m_RecursBounds);
		else
		bounds = m_GOTOBounds.BoundsRender(m_RecursBounds);
	  
	  if (!Camera.main.OrthographicBounds().BoundsContainsBounds(bounds , ref factor, m_X, m_Y, m_Z))
	  {
	      m_ScaleOri *= factor;
	  }

	}

}
