/*
 * Pins the object to a viewport position of a camera, recomputed each LateUpdate or only once in
 * Awake. The camera is resolved lazily: the assigned one, else the main camera when m_CamName is
 * empty, else the object found by that name. The world point can be re-based on an anchor, rounded
 * per axis and offset, and is written only when it changes.
 */
using UnityEngine;

public class GUIAnchor : MonoBehaviour
{

	public Camera m_Cam;
	public Vector3 m_ViewportPosition = Vector3.zero;
	public string m_CamName = "";
    public bool m_OnlyOnAwake = false;
    public GameObject m_Anchor;
	Vector3 m_TmpVal = Vector3.zero;
	public Vector3 m_Round = Vector3.zero;
	public Vector3 m_DecalPos = Vector3.zero;
    void Awake()

	{
        Compute();
        if (m_OnlyOnAwake)
        {
            // Disabling the component stops LateUpdate, so the position is set just once.
            enabled = false;
        }
	}
    void Compute()
    {
        RefreshPos();         
    }
    void GetCam()
    {
        if (m_Cam == null)
        {
            if (m_CamName == "")
                m_Cam = Camera.main;
            else
                m_Cam = GameObject.Find(m_CamName).GetComponent<Camera>();
        }
    }
	void LateUpdate()
	{
        Compute();
	}
    public void RefreshPos()
    {
	    GetCam();
	    if (m_Cam != null)
	    {
		    m_TmpVal = m_Cam.ViewportToWorldPoint(m_ViewportPosition);
		    if (m_Anchor != null)
			    m_TmpVal = m_Anchor.transform.position + (m_TmpVal - m_Cam.transform.position);
		    // Any nonzero component of m_Round acts as a flag that rounds that axis to whole units
		    // before m_DecalPos is added.
		    if (m_Round.x != 0)
			    m_TmpVal.x = Mathf.RoundToInt(m_TmpVal.x);
		    if (m_Round.y != 0)
			    m_TmpVal.y = Mathf.RoundToInt(m_TmpVal.y);
		    if (m_Round.z != 0)
			    m_TmpVal.z = Mathf.RoundToInt(m_TmpVal.z);
		    m_TmpVal += m_DecalPos;
		    if (m_TmpVal != transform.position)
			    transform.position = m_TmpVal;
	    }
    }
    /// <summary>
    /// Does the inverse of RefreshPos, storing the current position as viewport coordinates so that
    /// without anchor, rounding or offset it stays put.
    /// </summary>
    public void ComputePos()
    {
        GetCam();
        if(m_Cam!=null)
        m_ViewportPosition=m_Cam.WorldToViewportPoint(transform.position);
    }
}
