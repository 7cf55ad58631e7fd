/*
 * Passes Unity's native touch input through unchanged for multitouch devices: Touches returns
 * Input.touches directly, LTouch copies it into a new list, and TouchCount counts only touches
 * that are still down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TabletteTouchCtrl : TouchCtrlBase {
    public TabletteTouchCtrl() {}


    public override List<Touch> LTouch
    {
        get
        {            
            return ComputeLTouch_LL();
        }
    }

    public override Touch[] Touches()
    {
        return Input.touches;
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

    private List<Touch> ComputeLTouch_LL()
    {
        return Input.touches.ToList();
    }


    private int TouchCount_LL()
    {
        int ret = 0;
        Touch[] lTch = Input.touches;
        int size = lTch.Length;
        for (int i = 0; i < size; i++)
        {
            Touch tch = lTch[i];
            // Ended and Canceled touches are excluded, so a finger lifted this frame no longer
            // counts.
            if (tch.phase == TouchPhase.Began || tch.phase == TouchPhase.Stationary || tch.phase == TouchPhase.Moved)
            {
                ret++;
            }
        }
        return ret;
    }
}
