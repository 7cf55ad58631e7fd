using UnityEngine;

public class BkTimedAutodestroy : MonoBehaviour {

    private float m_StartTime;
    public float m_Duration;
	
    // Use this for initialization
	void Start () {
        m_StartTime = Time.time;
	}
	
    // Update is called once per frame
    void Update () {
	    // Strictly greater, so a zero duration destroys the object on the first Update after
	    // Start, not in the same frame.
	    if(Time.time > m_StartTime+m_Duration) {
            DestroyImmediate(this.gameObject);
        }
	}
}
