/*
 * Scales an object so that every 100 texture pixels become m_Scale units of localScale. Compute
 * runs in Start when m_Auto is set, and on every Update when m_AtRuntime is set as well.
 * CalculScale works the other way, deriving m_Scale from the current x scale.
 */
using UnityEngine;

public class ScaleTexture : MonoBehaviour
{
	public bool		m_Auto = true;
	// Image/cm
	public float	m_Scale = 1;
    public bool m_AtRuntime;
    Renderer m_Renderer;

	// Use this for initialization
	void Start () 
	{
		if(m_Auto) 
		{
			Compute();
		}
	}

    private void Update()
    {
        if (m_Auto && m_AtRuntime)
        {
            Compute();
        }
    }
    
	public void Compute()
	{
       
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<Renderer>();
        }

        Vector3 l_Size = Vector3.one;
		// Without a main texture every axis scales to 1. Example: a 256x128 texture with m_Scale 1
		// gives 2.56 x 1.28 x 1.
		if (m_Renderer.GetMat().mainTexture != null)
		{
			l_Size.x = ((float)m_Renderer.GetMat().mainTexture.width / 100) * m_Scale;
			l_Size.y = ((float)m_Renderer.GetMat().mainTexture.height / 100) * m_Scale;
		}
		transform.localScale = l_Size;
	}

    public void CalculScale()
    {
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<Renderer>();
        }

        float scaleX = transform.localScale.x / (((float)m_Renderer.GetMat().mainTexture.width / 100));
        m_Scale = scaleX;

    }
}
