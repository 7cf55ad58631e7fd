/*
 * Places an object so that the chosen edge or the centre of its rendered bounds lands on the
 * parent's origin, moved by m_Decal * m_DecalFactor. CalculPos measures the bounds from
 * BoundsRender (including children when m_ConsiderChilds is set) and compares their centre with
 * the object's own position. Compute writes the result to localPosition. It runs once in Start
 * when m_Auto is set and on every LateUpdate when m_AtRunTime is set.
 */
using UnityEngine;

public class RendererAnchor : MonoBehaviour
{
	public bool		m_Auto;
	public bool		m_AtRunTime;  
    public bool    m_IsLocale;
    public bool m_ConsiderChilds = true;

    public enum AnchorTypeH
	{
		UP,
		MIDDLE,
		DOWN,
	}
	public enum AnchorTypeW
	{
		LEFT,
		MIDDLE,
		RIGHT,
	}
    //--------------------------------------------------
	public AnchorTypeW		m_AnchorW = AnchorTypeW.MIDDLE;
	public AnchorTypeH		m_AnchorH = AnchorTypeH.MIDDLE;
	public Vector3			m_Decal = Vector3.zero;
	public float			m_DecalFactor = 1;
	//--------------------------------------------------


	// Use this for initialization
	void Start ()
	{
		if(m_Auto)
		{
			Compute();
		}
	}
	
	void LateUpdate () 
	{
		if(m_AtRunTime)
		{
			Compute();
		}
	}

	public void Compute()
	{
        Vector3 l_Pos = CalculPos();
        // A zero parent scale yields infinity or NaN; in that case the position is left as it was.
        if(!float.IsInfinity(l_Pos.x) && !float.IsInfinity(l_Pos.y) && !float.IsInfinity(l_Pos.z) && !float.IsNaN(l_Pos.x) && !float.IsNaN(l_Pos.y) && !float.IsNaN(l_Pos.z))
            transform.localPosition = l_Pos;
    }

    public Vector3 CalculPos()
    {
        Vector3 l_Pos = Vector3.zero;
        Bounds b = gameObject.BoundsRender(m_ConsiderChilds);        
        Vector3 l_Size = b.size;

        Vector3 parentScale = Vector3.one;
        if (transform.parent != null)
            parentScale = transform.parent.lossyScale;

        Vector3 l_Center = b.center;

        // In local mode the bounds centre is brought into the parent's space so it can be
        // compared with localPosition.
        if (m_IsLocale && transform.parent != null)
            l_Center = transform.parent.InverseTransformPoint(l_Center);

        // Example, parent scale 1: bounds 4 wide, centred 1 unit right of the pivot, anchored
        // LEFT, give x = 2 + (-1) = 1. The centre then lands at 2 and the left edge at 0.
        switch (m_AnchorW)
		{
		case AnchorTypeW.LEFT:
				l_Pos.x = (l_Size.x * 0.5f + (GetPos(transform).x - l_Center.x) / 1);
                l_Pos.x /= parentScale.x;
			break;
		case AnchorTypeW.RIGHT:
				l_Pos.x = (-l_Size.x * 0.5f + (GetPos(transform).x - l_Center.x) / 1);
                l_Pos.x /= parentScale.x;
			break;
		case AnchorTypeW.MIDDLE:
				l_Pos.x =  (GetPos(transform).x - l_Center.x) / 1;
                l_Pos.x /= parentScale.x;
			break;
		}
		switch (m_AnchorH)
		{
		case AnchorTypeH.UP:
				// UP puts the top edge on the origin, so the object hangs below it; DOWN puts the
				// bottom edge there.
				l_Pos.y = (-l_Size.y*0.5f + (GetPos(transform).y - l_Center.y)/1);
                l_Pos.y /= parentScale.y;
            break;
		case AnchorTypeH.DOWN:
				l_Pos.y =(l_Size.y*0.5f + (GetPos(transform).y - l_Center.y)/1);
                l_Pos.y /= parentScale.y;
            break;
		case AnchorTypeH.MIDDLE:
				l_Pos.y = (GetPos(transform).y - l_Center.y)/1;
                l_Pos.y /= parentScale.y;
            break;
		}
		
		// Depth is reset before the offset is added, so only m_Decal.z sets the final z.
		l_Pos.z = 0;
		l_Pos += m_Decal * m_DecalFactor;
        return l_Pos;
    }

    Vector3 GetPos(Transform _t)
    {
        Vector3 l_Pos = Vector3.zero;
        if (m_IsLocale)
            l_Pos = _t.transform.localPosition;
        else
            l_Pos = _t.transform.position;
        return l_Pos;
    }
}
