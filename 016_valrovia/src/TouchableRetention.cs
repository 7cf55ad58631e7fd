/*
 * Each frame, reads the touch manager's current touchable and keeps a reference to it, which
 * GetTouchable and GetTouchableAs return. When the manager reports none, the reference stays for
 * m_FollowTime seconds and is then cleared.
 */
using UnityEngine;

// script that follows the last touchable for a defined time after it has been released
public class TouchableRetention : MonoBehaviour
{
    MultiTouchMgr m_TouchMgr;
    Touchable m_Touchable;
    float m_StarTime;
    bool m_FollowLastTch;
    public float m_FollowTime = 1f;

    private void Update()
    {
        ComputeRetention();
    }

    private void ComputeRetention()
    {
        // A new non-null touchable replaces the kept one and cancels any running countdown. A null
        // result starts the countdown only once, stamped with Time.time.
        Touchable tch = m_TouchMgr.CurrentTouchable;

        if (tch != null)
        {
            if (tch != m_Touchable)
            {
                m_FollowLastTch = false;
                m_Touchable = tch;
            }

        }
        else if (m_Touchable != null)
        {
            if (!m_FollowLastTch)
            {
                m_FollowLastTch = true;
                m_StarTime = Time.time;
            }
        }

        // Strict comparison: with m_FollowTime 1 and a release at time 5.0, the reference is
        // cleared on the first frame after 6.0.
        if (m_FollowLastTch && Time.time - m_StarTime > m_FollowTime)
        {
            m_FollowLastTch = false;
            m_Touchable = null;
        }

       
    }

    public Touchable GetTouchable()
    {        
		return m_Touchable;
    }

    public T GetTouchableAs<T>() where T : Touchable
    {
		// Yields null both when nothing is kept and when the kept touchable is not a T.
		return m_Touchable != null && m_Touchable is T ? m_Touchable as T : default(T);
    }
}
