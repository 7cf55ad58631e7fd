/*
 * Base input controller whose members return null, zero or nothing; subclasses override them to
 * supply touches, mouse position and the active touch count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TouchCtrlBase : ITouchCtrl {
    
    [Obsolete("Use Touches. No GC")]
    public virtual List<Touch> LTouch{
        get{
            return null;
        }
    }
    
    public virtual Touch[] Touches(){
        return null;
    }

    public virtual Vector3 MousePosition{
        get{
            return Vector3.zero;
        }
    }

    public virtual int TouchCount{
        get{
            return 0;
        }
    }

    public virtual void Clean(){

    }
}
