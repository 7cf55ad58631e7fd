/*
 * Destroys its whole game object once m_Duration seconds of scaled game time have passed since
 * Start. OnDestroy calls m_OnDestroy however the object ends up destroyed.
 */
using System;
using UnityEngine;


[Obsolete("If used for particles, use Stop Action instead.")]
public class TimedAutodestroy : MonoBehaviour
{
	private float m_StartTime;
	public float m_Duration;
	
    public Action m_OnDestroy;

	// Use this for initialization
	void Start () 
	{
		m_StartTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Time.time > m_StartTime + m_Duration)
		{
			DestroyImmediate(gameObject);
		}
	}

    private void OnDestroy()
    {
        if (m_OnDestroy != null)
            m_OnDestroy();
      
    }
}
