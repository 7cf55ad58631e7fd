/*
 * A trigger zone that tracks one dragged object carrying component T at a time and reports it
 * through the actions. Entering or staying with an accepted collider whose Touchable is being
 * dragged makes that object current, and only the exit of that same object clears it. Each Update,
 * once the current Touchable stops being dragged, the release is treated as a drop here: SetVlb
 * runs unless the root was marked with IgnoreGo, and then the slot is cleared.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DrageableSpot<T> : MonoBehaviour where T : class
{
    public bool m_ForceTestRoot = true;

    [SerializeField]
    private List<string> m_LLayers = new List<string>();
    private List <GameObject> m_LAcceptedGo = new List<GameObject>();
    private List <GameObject> m_LRejectedGO = new List<GameObject>();
    /// <summary>
    /// Set and cleared together with m_CurrentTch; UpdateDrag reads m_CurrentTch whenever this is
    /// non-null.
    /// </summary>
    protected T m_CurrentElt;
    protected Touchable m_CurrentTch;
    public T CurrentElt { get { return m_CurrentElt; } }

    public Action<T> m_OnEnter;
    public Action<T> m_OnStay;
    public Action<T> m_OnExit;
    public Action<T> m_OnCompute;

    private void Update()
    {
        UpdateDrag();
    }

    /// <summary>
    /// Shares m_LRejectedGO with Accepted. When the current Touchable's root is in this list,
    /// UpdateDrag clears the element without calling SetVlb.
    /// </summary>
    public void IgnoreGo(GameObject _go, bool _value)
    {
        if (_value)
        {
            if (!m_LRejectedGO.Contains(_go))
                m_LRejectedGO.Add(_go);
        }
        else
        {
            if (m_LRejectedGO.Contains(_go))
                m_LRejectedGO.Remove(_go);
        }
    }

    protected virtual void UpdateDrag()
    {
        // A release inside the zone: the element is handed to SetVlb once and then dropped, so a
        // later Update does not report it again.
        if (m_CurrentElt != null && !m_CurrentTch.IsDraged)
        {
            if (!m_LRejectedGO.Contains(m_CurrentTch.GetRoot()))
                SetVlb(m_CurrentElt);
            m_CurrentElt = null;
            m_CurrentTch = null;
        }
    }



    /// <summary>
    /// The hook for subclasses; the base version only notifies m_OnCompute.
    /// </summary>
    public virtual void SetVlb(T _vlb)
    {
        if (m_OnCompute != null)
            m_OnCompute(m_CurrentElt);
    }

    void OnTriggerEnter(Collider _col)
    {
        TriggerEnter(_col.gameObject);
    }

    protected virtual void TriggerEnter(GameObject _go)
    {
        if (Accepted(_go))
        {
            Touchable l_Touchable = GetTouchable(_go);
            // T is looked up on the Touchable's root, not on the collider's own object.
            T l_Db = l_Touchable.GetRoot().GetComponent<T>();

            // An object that enters while not dragged is ignored here; TriggerStay can pick it up
            // later once dragging starts.
            if (l_Touchable.IsDraged)
            {
               m_CurrentElt = l_Db;
               m_CurrentTch = l_Touchable;
                if (m_OnEnter != null)
                    m_OnEnter(m_CurrentElt);
            }
        }
    } 

    void OnTriggerStay(Collider _col)
    {
        TriggerStay(_col.gameObject);
    }

    protected virtual void TriggerStay(GameObject _go)
    {
        // Fills only an empty slot, so a second dragged object cannot take over. A pickup made
        // here does not fire m_OnEnter.
        if (m_CurrentElt == null)
        {
            if (Accepted(_go))
            {
                Touchable l_Touchable = GetTouchable(_go);
                T l_Db = l_Touchable.GetRoot().GetComponent<T>();

                if (l_Touchable.IsDraged)
                {
                    m_CurrentElt = l_Db;
                    m_CurrentTch = l_Touchable;
                }
            }
        }
        if (m_CurrentElt != null)
        {
            
            if (m_OnStay != null)
                m_OnStay(m_CurrentElt);
        }
    }

    void OnTriggerExit(Collider _col)
    {
        TriggerExit(_col.gameObject);
    }

    protected virtual void TriggerExit(GameObject _go)
    {
        if (m_CurrentElt != null)
        {
            if (Accepted(_go))
            {
                GameObject l_Root = GetTouchable(_go).GetRoot();
                // Only the current element leaving clears the slot; other accepted colliders
                // leaving change nothing.
                if (l_Root.GetComponent<T>() == m_CurrentElt)
                {
                    if (m_OnExit != null)
                        m_OnExit(m_CurrentElt);
                    m_CurrentElt = null;
                    m_CurrentTch = null;
                }
            }
        }
    }



    /// <summary>
    /// Passes a collider on an allowed layer (any layer when m_LLayers is empty) whose Touchable's
    /// root carries a T and, with m_ForceTestRoot set, is the collider's own object. A pass is
    /// recorded in m_LAcceptedGo and a new failure in m_LRejectedGO.
    /// </summary>
    bool Accepted(GameObject _go)
    {
        bool l_Return = true;
        bool l_InRejected = false;

        if (m_LRejectedGO.Contains(_go))
        {
            l_Return = false;
            l_InRejected = true;
        }

        // A collider in both lists passes at once. One found only in m_LRejectedGO is tested again
        // only when m_LLayers is non-empty; otherwise l_Return stays false and the checks are
        // skipped.
        if (!l_Return && m_LAcceptedGo.Contains(_go))
        {
            l_Return = true;
        }
        else
        {
            if (m_LLayers.Count > 0)
            {
                string l_LayerName = LayerMask.LayerToName(_go.layer);
                l_Return = m_LLayers.Contains(l_LayerName);
            }
            if (l_Return)
            {
                Touchable l_Touchable = GetTouchable(_go);

                if (l_Touchable != null)
                {
                    l_Return &= l_Touchable.GetRoot().GetComponents<Component>().OfType<T>().FirstOrDefault() != null;

                    if (m_ForceTestRoot)
                        l_Return &= l_Touchable.GetRoot() == _go;

                    if (l_Return && !m_LAcceptedGo.Contains(_go))
                        m_LAcceptedGo.Add(_go);
                }
                else
                    l_Return = false;
            }
        }


        if (!l_Return && !l_InRejected)
            m_LRejectedGO.Add(_go);
        return l_Return;
    }

    /// <summary>
    /// Searches the collider's object and its children first, then the parent's subtree. A match
    /// from the parent is kept only if the collider sits under that Touchable's root, which keeps a
    /// sibling's Touchable out.
    /// </summary>
    Touchable GetTouchable(GameObject _go)
    {
        Touchable l_Ret = null;

        l_Ret = _go.GetComponentInChildren<Touchable>();

        if (l_Ret == null)
        {
            if (_go.transform.parent != null)
            {
                l_Ret = _go.transform.parent.gameObject.GetComponentInChildren<Touchable>();
                if (l_Ret != null)
                {
                    if (!_go.transform.IsChildOf(l_Ret.GetRoot().transform))
                        l_Ret = null;
                }
            }
        }

        return l_Ret;
    }

    public virtual void Clear()
    {
        m_CurrentElt = null;
        m_CurrentTch = null;
    }

    /// <summary>
    /// Sends the current dragged object back to DragStartPos. It needs a current element, since
    /// m_CurrentTch is used without a check.
    /// </summary>
    public virtual void Rejected()
    {
        m_CurrentTch.GetTransform().position = m_CurrentTch.DragStartPos;
    }
}
