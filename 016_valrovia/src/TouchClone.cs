/*
 * Lets a Touchable be dragged out as a copy while the original stays where it is. When a drag
 * starts, it instantiates the Touchable's root through Zenject and hands the active finger to the
 * copy with ReplaceTouchable. It then forwards pointer-down, drag and pointer-up events to the
 * copy through the EventSystem. LateUpdate pins the original root to its start position while it
 * is held.
 */
using DG.Tweening;
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using System.Linq;
using Zenject;

public class TouchClone : MonoBehaviour {
    
    [Inject]    
    private MultiTouchMgr m_TchMgr;
    [Inject]
    private IInstantiator m_Instantiator;
    public Action<GameObject> m_OnCloned;
    public EventGO m_EvtCloned;

    public bool m_AutoDestroy;

    public Touchable m_Tch;

    Vector3  startPosition = Vector3.zero;
    Touchable clone;
    GameObject toClone;
    void Start()
    {
        toClone = m_Tch.GetRoot().gameObject;
        startPosition = toClone.transform.localPosition;
        m_Tch.m_DraggedStart += DragStart;
        m_Tch.m_Dragged += Drag;
        m_Tch.m_TouchUp += TouchUp;
    }

    private void DragStart()
    {
        GameObject clClone = m_Instantiator.InstantiatePrefab(toClone);
        clClone.transform.parent = transform.parent;
        clClone.transform.localPosition = startPosition;
        
        
        // Removes TouchClone components from the copy so that dragging the copy does not spawn
        // further clones.
        clClone.GetComponentsInChildren<TouchClone>().ToList().ForEach((TouchClone x) => { DestroyImmediate(x); });
        clone = clClone.GetComponentInChildren<Touchable>();
        // Moves the finger id to the clone, so the manager's following Moved and Ended phases
        // target the clone instead of the original.
        m_TchMgr.ReplaceTouchable(m_Tch, clone);


        //l'idée est d'avoir un drag and drop sur l'objet
        //on vient se connecter au touchmanager
        //on recherche un objet a connecter

        ExecuteEvents.Execute<IPointerDownHandler>(clone.gameObject, new PointerEventData(EventSystem.current), (x, y) => { x.OnPointerDown(y as PointerEventData); });
        
        if (m_EvtCloned != null)
        {
            m_EvtCloned.Invoke(clClone);
        }
        if (m_OnCloned != null)
        {
            m_OnCloned(clClone);
        }
        if (m_AutoDestroy)
        {
            DestrucOnUup(clClone);
        }
    }


    private void Drag()
    {
        if (clone)
        {
            ExecuteEvents.Execute<IDragHandler>(clone.gameObject, new PointerEventData(EventSystem.current), (x, y) => { x.OnDrag(y as PointerEventData); });
        }
    }
    public void DestrucOnUup(GameObject _go)
    {
        // The copy is detached from its parent and destroyed when its own Touchable reports
        // touch-up.
        _go.tag = "DoNotBounds";
        Touchable t = _go.GetComponentInChildren<Touchable>();
        _go.transform.parent = null;
        t.m_TouchUp += () => { Destroy(_go); };
    }

    private void TouchUp()
    {
        if (clone)
        {
            ExecuteEvents.Execute<IPointerUpHandler>(clone.gameObject, new PointerEventData(EventSystem.current), (x, y) => { x.OnPointerUp(y as PointerEventData); });
        }

        // Cleared so that Drag callbacks after the release do nothing until the next clone exists.
        clone = null;
    }


    void LateUpdate()
    {
        if (m_Tch.IsHold)
        {
            m_Tch.GetRoot().transform.localPosition = startPosition;     
        }


    }
}
