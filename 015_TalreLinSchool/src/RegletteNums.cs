/*
 * Drives a draggable cursor that splits one number into a lower and an upper Nums. AttachNums sets
 * the anchor at the lower object and makes its value the total. While anything is attached, each
 * Update clamps the cursor above the anchor and reads the cursor height as the lower value, giving
 * the rest to the upper value. Compute then creates missing objects, updates their values, stacks
 * the upper object on the lower one and raises the change callbacks and events. Releasing the drag
 * snaps the cursor to a whole unit. m_UseLocalePos switches every position read and write between
 * world and local space.
 */
using System;
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class RegletteNums : MonoBehaviour
{
    [Inject]
    private IInstantiator instantiator;

    public Dragable m_Dgbl;

    public Nums m_NumDown;
    public Nums m_NumUp;

    /// <summary>
    /// The total being split: lower value plus upper value.
    /// </summary>
    private int m_ValueMax;

    /// <summary>
    /// Cursor limits from the last Stash_LL, in the space GetPos uses; Stash reuses them to snap.
    /// </summary>
    private int m_WorldBornUp;
    private int m_WorldBornDown;

    /// <summary>
    /// Limits in values above the anchor; AttachNums resets them to 0 and the total.
    /// </summary>
    private int m_ForcedBornUp;
    private int m_ForcedBornDown;

    public Action<Nums> m_OnNewUp;
    public Action<Nums> m_OnNewDown;
    public Action<Nums> m_OnUpChange;
    public Action<Nums> m_OnDownChange;
    public Action m_OnValueChange;

    public EventNums m_EvtNewUp;
    public EventNums m_EvtNewDown;
    public EventNums m_EvtUpChange;
    public EventNums m_EvtDownChange;
    public EventVoid m_EvtValueChange;

    /// <summary>
    /// -1 means no value: Compute skips negative values, and Detach resets to it.
    /// </summary>
    private int m_ValueDown = -1;
    private int m_ValueUp = -1;

    private Vector3 m_WorldAnchor = Vector3.zero;
    public string m_NumsPrefab = "Nums";

    public bool m_UseLocalePos;
    public bool m_SmartMode;

    private void Start()
    {
        // On release, Stash snaps the cursor to a whole unit.
        m_Dgbl.m_TouchUp += Stash;
    }

    private void Update()
    {
        if (m_NumDown != null || m_NumUp != null)
        {
            Stash_LL();
        }
    }

    private Vector3 CursorRelativeToAnchor()
    {
        return V3RelativeToAnchor_LL(GetPos(transform));
    }

    private Vector3 V3RelativeToAnchor_LL(Vector3 _pos)
    {
        return _pos - m_WorldAnchor;
    }

    private float YRelativeToAnchor(float _value)
    {
        return _value - m_WorldAnchor.y;
    }

    private int YRelativeToAnchorInt(float _value)
    {
        return Mathf.RoundToInt(YRelativeToAnchor(_value));
    }

    private int YCursorRelativeInt()
    {
        return YRelativeToAnchorInt(GetPos(transform).y);
    }

    private int YCursorInt()
    {
        return Mathf.RoundToInt(GetPos(transform).y);
    }

    private int AddToAnchorInt(float _value)
    {
        return Mathf.RoundToInt(m_WorldAnchor.y + _value);
    }

    private int AnchorYInt()
    {
        return Mathf.RoundToInt(m_WorldAnchor.y);
    }

    public void Stash_LL()
    {
        var maxLimit = Mathf.Min(m_ForcedBornUp, m_ValueMax);

        // The upper bound is the rounded cursor height, capped at anchor plus limit. Example:
        // anchor y 2, total 7, cursor y 5.6 gives bound 6, lower 4, upper 3; cursor y 11 gives
        // bound 9, lower 7, upper 0.
        m_WorldBornUp =   Mathf.Min(AddToAnchorInt(maxLimit), YCursorInt());
        m_WorldBornDown = Mathf.Max(AddToAnchorInt(m_ForcedBornDown), AnchorYInt());

        // Rounding stays off here so the cursor moves smoothly while dragged.
        SetCurseurPos(m_WorldBornDown, m_WorldBornUp, false);

        m_ValueDown = Mathf.Clamp(YRelativeToAnchorInt(m_WorldBornUp), m_ForcedBornDown, m_ValueMax);
        m_ValueUp = Mathf.Clamp(m_ValueMax - m_ValueDown, 0, m_ValueMax);

        Compute();
    }

    private void SetCurseurPos(int _bornD, int _bornU, bool _round)
    {
        var newPos = GetPos(transform);
        var y = _round ? Mathf.RoundToInt(newPos.y) : newPos.y;
        newPos.y = Mathf.Clamp(y, _bornD, _bornU);
        SetPos(transform, newPos);
    }

    private void Stash()
    {
        Stash_LL();
        SetCurseurPos(m_WorldBornDown, m_WorldBornUp, true);
    }

    public void AttachNums(Nums _NDown, Nums _NUp)
    {
        // Order matters: AttachNumUp builds the total from the m_ValueDown that AttachNums just
        // set.
        AttachNums(_NDown);
        AttachNumUp(_NUp);
     }

    public void AttachNums(Nums _N)
    {
        m_NumDown = _N;
        var pos = GetPos(_N.transform);
        SetPos(transform, pos);
        m_ValueDown     = _N.IntValue;
        m_ValueMax      = _N.IntValue;
        m_WorldAnchor   = GetPos(_N.transform);
        m_ForcedBornDown = 0;
        m_ForcedBornUp = m_ValueMax;
    }

    public void AttachNumUp(Nums _n)
    {
        if (m_NumUp != null && _n != m_NumUp) // Only if new
        {
            Destroy(m_NumUp.gameObject);
        }
        m_NumUp     = _n;
        m_ValueUp   = m_NumUp.IntValue;
        // Example: lower 4 plus upper 3 gives a total of 7, and the upper limit follows it.
        m_ValueMax  = m_ValueDown + m_ValueUp;
        m_ForcedBornUp = m_ValueMax;
        if (m_NumDown != null)
            SetPos(m_NumUp.transform, GetPos(m_NumDown.transform) + new Vector3(0, m_ValueDown, 0));
        else
            SetPos(m_NumUp.transform, m_WorldAnchor);
    }

    public void DetachNumUp()
    {
        m_NumUp     = null;
        m_ValueUp   = 0;
        // The upper object is only dropped from tracking, not destroyed; the total shrinks to the
        // lower value.
        m_ValueMax  = m_ValueDown;
        m_ForcedBornUp = m_ValueMax;
    }

    public void Compute()
    {
        // Objects are created here only as a partner for one that already exists.
        if (m_NumDown == null && m_NumUp == null) { return; }
        var upChanged = false;
        var downChanged = false;

        // Once the lower value exceeds 10 it absorbs the upper value. Example: lower 12 and upper
        // 3 become 15 and 0.
        if (m_SmartMode && m_ValueDown > 10)
        {
            m_ValueDown += m_ValueUp;
            m_ValueUp = 0;
        }

        // A missing upper object is created even for value 0; only the -1 left by Detach skips it.
        if (m_ValueUp >= 0)
        {
            if (m_NumUp == null)
            {
                m_NumUp = NumsFactory.CreateNums(instantiator, m_ValueUp, m_NumsPrefab);
                if (m_OnNewUp != null)
                {
                    m_OnNewUp(m_NumUp);
                }
                if (m_EvtNewUp != null)
                {
                    m_EvtNewUp.Invoke(m_NumUp);
                }
            }

            // Change flags are set only on an actual difference, so frames that keep the same
            // height raise nothing.
            if (m_NumUp.IntValue != m_ValueUp)
            {
                m_NumUp.SetValue(m_ValueUp, 1000);
                upChanged = true;
            }

            // Restacked on every call. Example: lower object at y 2 with value 4 puts the upper
            // object at y 6.
            if (m_NumDown != null)
            {
                SetPos(m_NumUp.transform, GetPos(m_NumDown.transform) + new Vector3(0, m_ValueDown, 0));
            }
            else
            {
                SetPos(m_NumUp.transform, m_WorldAnchor);
            }
        }

        if (m_ValueDown >= 0)
        {
            if (m_NumDown == null)
            {
                m_NumDown = NumsFactory.CreateNums(instantiator, m_ValueDown, m_NumsPrefab);
                SetPos(m_NumDown.transform, m_WorldAnchor);
                if (m_OnNewDown != null)
                {
                    m_OnNewDown(m_NumDown);
                }
                if (m_EvtNewDown != null)
                {
                    m_EvtNewDown.Invoke(m_NumDown);
                }
            }

            if (m_NumDown.IntValue != m_ValueDown)
            {
                m_NumDown.SetValue(m_ValueDown, 1000);
                downChanged = true;
            }
        }

        // Upper notifications fire before lower ones, then the combined value change fires once if
        // either changed.
        if (upChanged && m_OnUpChange != null)
        {
            m_OnUpChange(m_NumUp);
        }
        if (upChanged && m_EvtUpChange != null)
        {
            m_EvtUpChange.Invoke(m_NumUp);
        }
        if (downChanged && m_OnDownChange != null)
        {
            m_OnDownChange(m_NumDown);
        }
        if (downChanged && m_EvtDownChange != null)
        {
            m_EvtDownChange.Invoke(m_NumDown);
        }

        if (upChanged | downChanged)
        {
            if (m_OnValueChange != null)
            {
                m_OnValueChange();
            }
            if(m_EvtValueChange != null)
            {
                m_EvtValueChange.Invoke();
            }
        }
    }

    public void Detach(bool _destroy = true)
    {
        if (_destroy)
        {
            // Only objects whose value reached 0 are destroyed; others stay in the scene, no
            // longer tracked.
            if (m_ValueUp == 0 && m_NumUp != null)
            {
                Destroy(m_NumUp.gameObject);
            }

            if (m_ValueDown == 0 && m_NumDown != null)
            {
                Destroy(m_NumDown.gameObject);
            }
        }

        m_NumDown   = null;
        m_NumUp     = null;

        // This sets localPosition directly, bypassing SetPos whatever m_UseLocalePos is.
        transform.localPosition = Vector3.zero;

        m_ValueDown = -1;
        m_ValueUp   = -1;
    }

    /// <summary>
    /// All positions go through GetPos and SetPos, so the anchor, cursor and objects stay in one
    /// space.
    /// </summary>
    private Vector3 GetPos(Transform _t)
    {
        var pos = _t.position;
        
        if (m_UseLocalePos)
            pos = _t.localPosition;

        return pos;
    }

    private void SetPos(Transform _t, Vector3 _pos)
    {
        if (m_UseLocalePos)
            _t.transform.localPosition = _pos;
        else
            _t.transform.position = _pos;
    }
}
