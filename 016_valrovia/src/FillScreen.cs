/*
 * Scales the object to the orthographic camera's view. Height is twice the orthographic size and
 * width is that times the aspect, multiplied by m_Factor, with z kept. Keep-ratio mode uses the
 * main texture's aspect instead. Runs in Awake, and again each LateUpdate when m_FillAtRuntime is
 * set.
 */
using UnityEngine;

public class FillScreen : MonoBehaviour {

	public Camera m_Cam;
	public float m_Factor = 1.0f;
	public bool m_UseMainCam = true;
	public bool m_FillAtRuntime = false;
	public bool m_KeepRatio = false;
	Material m_Mat;
	void Awake()
	{
		Fill();
	}

	void LateUpdate () {

		if( m_FillAtRuntime )
			Fill();
	}
	public void Fill()
	{
		if(!m_KeepRatio)
			FillScreen_LL();
		else
			FillScreenKeepRatio_LL();
	}
	public void FillScreen_LL()
	{
		if (m_UseMainCam)
			m_Cam = Camera.main;
		Vector3 newScale = Vector3.one;
		var height = m_Cam.orthographicSize;
		// With orthographicSize 5 and aspect 16/9 the scale is about (17.78, 10) before the
		// factor.
		newScale.y = 2 * height ;
		newScale.x = newScale.y * m_Cam.aspect;
		newScale *= m_Factor;
		newScale.z = transform.localScale.z;
		// Dividing by the parent's lossy scale makes the world size match the view; only the x
		// component is checked for zero.
		if (transform.parent != null && transform.parent.lossyScale.x != 0)
		{
			newScale.x/=transform.parent.lossyScale.x;
			newScale.y /= transform.parent.lossyScale.y  ;
		}
			
		transform.localScale = newScale;
	}

	public void FillScreenKeepRatio_LL()
	{
		if (m_UseMainCam)
			m_Cam = Camera.main;

		if (m_Mat == null)
			m_Mat = GetComponent<Renderer>().material;
		// Without a main texture the scale is left unchanged, and this path does not compensate
		// for parent scale.
		if (m_Mat.mainTexture != null)
		{
			Vector3 newScale = Vector3.one;
			var height = m_Cam.orthographicSize;
			var Ratio = (float)m_Mat.mainTexture.width / (float)m_Mat.mainTexture.height;
			newScale.y = 2 * height;
			newScale.x = newScale.y * Ratio;
			// In portrait the size is multiplied by the aspect squared: aspect 0.5 scales by 0.25.
			if (m_Cam.aspect < 1)
			{
				float aspect = m_Cam.aspect * m_Cam.aspect  ;
				newScale *=  aspect;
			}
			newScale *= m_Factor;
			newScale.z = transform.localScale.z;

			transform.localScale = newScale;
		}
	}
}
