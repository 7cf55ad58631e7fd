using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MouseTouchCtrl : TouchCtrlBase {

    // the last position
    Vector3 m_MouseLastPos = Vector3.zero;
    // the first position we touch in screen space
    Vector3 m_MousePosStart = Vector3.zero;

    /// <summary>
    /// Have to move more than threshold to be not be consider stationary
    /// </summary>
    float m_MouseScrollThreshold = 2.0f;

    /// <summary>
    /// Have to move in that time to be not be consider scroll
    /// </summary>
    float m_DragTimeTreshold = 0.5f;

    float m_StartDragTime = 0.0f;

    bool m_IsHold = false;

    float m_StartTouchTime=0.0f;

    public MouseTouchCtrl() {}


    public override List<Touch> LTouch
    {
        get
        {
            return Touches().ToList();
        }
    }

    /// <summary>
    /// Shared static buffers avoid a per-frame allocation; each call overwrites the single slot, so
    /// a returned array must not be kept across calls.
    /// </summary>
    static Touch[] NO_TOUCH = new Touch[0];
    static Touch[] ONE_TOUCH = new Touch[1];

    public override Touch[] Touches()
    {
        return ComputeTouches();
    }
    public override Vector3 MousePosition{
        get{

            return Input.mousePosition;
        }
    }

    public override int TouchCount{
        get{
            return TouchCount_LL();
        }
    }

    private Touch[] ComputeTouches(){
        bool computed = false;
        TouchPhase phase = TouchPhase.Began;
        
        // While held, distance from the start point decides Moved versus Stationary. Example: with
        // the 2 px threshold, a 3 px move is Moved.
        if (m_IsHold)
        {            
            // if we move a certain amount, this becomes a move
            if ((MousePosition - m_MousePosStart).magnitude > m_MouseScrollThreshold)
            {                
                phase = TouchPhase.Moved;
            }
            else
            {
                phase = TouchPhase.Stationary;
            }
                
            // if that distance is to small, and we didnt move for a while, we reset it.
            if ((MousePosition - m_MouseLastPos).magnitude > m_MouseScrollThreshold)
            {
                m_MouseLastPos = MousePosition;
                m_StartDragTime = Time.time;
            }
            else if ((Time.time - m_StartDragTime) > m_DragTimeTreshold)
            {                
                m_MousePosStart = MousePosition;
                m_MouseLastPos = MousePosition;
                m_StartDragTime = Time.time;
            }
            computed = true;
        }
            
        // Checked after the hold branch so a press overrides its phase in the same frame; a
        // release checked last overrides both.
        if(Input.GetMouseButtonDown(0))
        {
            phase = TouchPhase.Began;
            m_MouseLastPos = MousePosition;
            m_MousePosStart = MousePosition;
            m_IsHold = true;
            m_StartTouchTime = Time.time;
            computed = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            phase = TouchPhase.Ended;
            m_IsHold = false;
            computed = true;
        }

        if (computed)
        {
            // Always finger id 0 with a tap count of 1, and deltaPos is start minus current.
            ONE_TOUCH[0] = TouchCreator.CreateTouch(0,1, MousePosition,(m_MousePosStart - MousePosition), Time.time-m_StartTouchTime,phase);
            return ONE_TOUCH;
        }




        return NO_TOUCH;
    }

    /// <summary>
    /// Counts real Input.touches, not the emulated mouse touch, so with a mouse this is usually 0.
    /// </summary>
    private int TouchCount_LL()
    {
        List<Touch> l = new List<Touch>();
        Touch[] lTch = Input.touches;
        int size = lTch.Length;
        for (int i = 0; i < size; i++)
        {
            Touch tch = lTch[i];
            if (tch.phase == TouchPhase.Began || tch.phase == TouchPhase.Stationary || tch.phase == TouchPhase.Moved)
            {
                l.Add(tch);
            }
        }
        return l.Count;
    }
}
