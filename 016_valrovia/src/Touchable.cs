using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using UnityEngine.EventSystems;
using System;

/** @brief Class representing objects that are meant to be interacted with using a mouse or touch device.
	* Once inherited from this class, override any methods to achieve desired behavior.
	*/
[Obsolete("This class is obsolete. Use Movable class instead")]
public class Touchable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerExitHandler
{
	/// <summary>
	/// Plain callbacks with no argument. Each event fires this set first, then the Tch set, then
	/// the UnityEvents, then the per-component delegates.
	/// </summary>
	public System.Action m_TouchDown;
	public System.Action m_TouchUp;
	public System.Action m_TouchOver;
	public System.Action m_TouchExit;
	public System.Action m_ClickedUp;
	public System.Action m_Dragged;
	public System.Action m_DraggedStart;
	public System.Action m_DraggedEnd;
	public System.Action m_Staionnary;

	/// <summary>
	/// Same events as above, passing this touchable so one handler can serve several objects.
	/// </summary>
	public System.Action<Touchable> m_TouchDownTch;
	public System.Action<Touchable> m_TouchUpTch;
	public System.Action<Touchable> m_TouchOverTch;
	public System.Action<Touchable> m_TouchExitTch;
	public System.Action<Touchable> m_ClickedUpTch;
	public System.Action<Touchable> m_DraggedTch;
	public System.Action<Touchable> m_DraggedStartTch;
	public System.Action<Touchable> m_DraggedEndTch;
	public System.Action<Touchable> m_StaionnaryTch;

	/// <summary>
	/// Only subclasses can fill these. Each one is null-checked before it is invoked, so leaving it
	/// null just skips it.
	/// </summary>
	protected UnityEvent m_EvtTouchDown;
	protected UnityEvent m_EvtTouchUp;
	protected UnityEvent m_EvtTouchOver;
	protected UnityEvent m_EvtTouchExit;
	protected UnityEvent m_EvtClickedUp;
	protected UnityEvent m_EvtDragged;
	protected UnityEvent m_EvtDraggedStart;
	protected UnityEvent m_EvtDraggedEnd;
	protected UnityEvent m_EvtStaionnary;

	protected EventTch m_EvtTouchDownTch;
	protected EventTch m_EvtTouchUpTch;
	protected EventTch m_EvtTouchOverTch;
	protected EventTch m_EvtTouchExitTch;
	protected EventTch m_EvtClickedUpTch;
	protected EventTch m_EvtDraggedTch;
	protected EventTch m_EvtDraggedStartTch;
	protected EventTch m_EvtDraggedEndTch;
	protected EventTch m_EvtStaionnaryTch;

	[SerializeField]
	protected GameObject m_Root;

	/// <summary>
	/// Delegates keyed by the first component of type T found under the root. ComputeDDelegate
	/// passes that component to them, and skips keys whose component has been destroyed.
	/// </summary>
	private Dictionary<Component, List<System.Delegate>> m_DTouchDown = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DTouchUp = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DTouchOver = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DTouchExit = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DClickedUp = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DDragged = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DDraggedStart = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DDraggedEnd = new Dictionary<Component, List<Delegate>>();
	private Dictionary<Component, List<System.Delegate>> m_DStaionnary = new Dictionary<Component, List<Delegate>>();



	//for registering this in MultiTouchMgr only once
	private bool m_Registered = false;

	//to know if a touchable is currently move by the mouse or finger
	private Vector3 lastMousePosition = Vector3.zero;
	protected bool m_Draged = false;
	public Vector3 DragStartPos { get { return m_DragStartPos; } }
	protected Vector3 m_DragStartPos = Vector3.zero;

	//some properties
	/** True when the touchable receive an 'OnTouchOver', false after receiving the event 'OnTouchExit'.
		Typically, you can check if it's true and finally set it to false, this mimics 'OnTouchExit' without receiving it!.
		*/
	private bool m_IsHoldLast = false;
	/// <summary>
	/// Set by OnTouchOver, which Update calls every frame while the pointer is down. Cleared by
	/// OnTouchExit, OnTouchUp and Stop.
	/// </summary>
	public bool m_IsHold = false;
	public bool IsHold { get { return m_IsHold; } }

	private bool m_IsTouchedUp = false;
	public bool IsTouchedUp { get { return m_IsTouchedUp; } }

	/** True when the touchable receive an 'OnDrag', false after receiving the event 'OnTouchUp'.
		*/
	public bool IsDraged { get { return m_Draged; } } 

	protected MultiTouchMgr m_TouchMgr = null;
	/** Gets the touch manager. You should then interogate it for touching status.
		*/
	public MultiTouchMgr TouchMgr { get { return m_TouchMgr; } }

	/// <summary>
	/// Zenject may inject after OnEnable has already run with no manager. Registering here covers
	/// that case, and the m_Registered flag keeps it to one registration.
	/// </summary>
	[Inject]
	void Init(MultiTouchMgr _tchMgr)
	{
		m_TouchMgr = _tchMgr;
		if (enabled)
		{
			Register();
		}
	}

	protected virtual void OnEnable()
	{
		Register();
	}

	private void Register()
	{
		// When m_TouchMgr is still null, nothing is marked as registered, so the later Init call can
		// register.
		if (!m_Registered && m_TouchMgr != null)
		{
			m_Registered = true;
			m_TouchMgr.Register(this);
		}
	}

	private void Unregister()
	{
		if (m_Registered && m_TouchMgr != null)
		{
			m_Registered = false;
			m_TouchMgr.UnRegister(this);
		}
	}

	/// <summary>
	/// Left empty on purpose: the touchable stays registered while disabled and is only
	/// unregistered in OnDestroy.
	/// </summary>
	protected virtual void OnDisable()
	{
	}

	/** To unregister the touchable from the touch manager receiving event list
		*/
	protected virtual void OnDestroy() 
	{
		Unregister();
		if (m_TouchMgr != null)
		{
			m_TouchMgr = null;
		}
	}

	/**To receive mouse/touch down event
		*/
	public virtual void OnTouchDown()
	{
		// A press always starts out as a click. OnDrag sets the flag, and OnTouchUp reads it to
		// choose between drag-end and click.
		m_Draged = false;
		//-- Base class
		if (m_TouchDown != null)
			m_TouchDown();

		if (m_TouchDownTch != null)
			m_TouchDownTch(this);

		/// Event interne
		if (m_EvtTouchDown != null)
		{
			m_EvtTouchDown.Invoke();
		}
		if (m_EvtTouchDownTch != null)
		{
			m_EvtTouchDownTch.Invoke(this);
		}

		ComputeDDelegate(m_DTouchDown);
	}

	/**To receive mouse/touch up event
		*/
	public virtual void OnTouchUp()
	{
		//-- Base class
		if (m_TouchUp != null)
			m_TouchUp();

		if (m_TouchUpTch != null)
			m_TouchUpTch(this);

		if (m_EvtTouchUp != null)
		{
			m_EvtTouchUp.Invoke();
		}
		if (m_EvtTouchUpTch != null)
		{
			m_EvtTouchUpTch.Invoke(this);
		}

		ComputeDDelegate(m_DTouchUp);

		// Exactly one of drag-end or click fires per release. Drag-end listeners registered
		// through AddDraggedEnd are invoked in the drag-end branch.
		if (m_Draged)
		{
			if (m_DraggedEnd != null)
				m_DraggedEnd();

			if (m_DraggedEndTch != null)
				m_DraggedEndTch(this);

			if (m_EvtDraggedEnd != null)
			{
				m_EvtDraggedEnd.Invoke();
			}
			if (m_EvtDraggedEndTch != null)
			{
				m_EvtDraggedEndTch.Invoke(this);
			}

			ComputeDDelegate(m_DDraggedEnd);
        }
        else
        {
            //-- Base class
            if (m_ClickedUp != null)
                m_ClickedUp();

            if (m_ClickedUpTch != null)
                m_ClickedUpTch(this);

            if (m_EvtClickedUp != null)
            {
                m_EvtClickedUp.Invoke();
            }
            if (m_EvtClickedUpTch != null)
            {
                m_EvtClickedUpTch.Invoke(this);
            }

            ComputeDDelegate(m_DClickedUp);
        }
		// Reset local variables
		m_IsHold = false;
		// Reset after the callbacks run, so handlers above still see the drag state of this
		// release.
		m_Draged = false;
	}

	/// <summary>
	/// A handler that adds or removes a component key during this loop makes the enumeration throw.
	/// Adding to an existing key's list is seen within the same pass, because the loop rechecks
	/// Count.
	/// </summary>
	void ComputeDDelegate(Dictionary<Component, List<System.Delegate>> _dico)
	{
		foreach (Component key in _dico.Keys)
		{
			if (key != null)
			{
				for (int i = 0; i < _dico[key].Count; i++)
				{
					// DynamicInvoke is needed because the stored delegates have different
					// Action<T> types. An exception from a handler arrives wrapped in a
					// TargetInvocationException.
					_dico[key][i].DynamicInvoke(key);
				}
			}
		}
	}


	/**To receive a drag event
		*/
	public virtual void OnDrag()
	{
		// Only the first drag event of a press records the start position and fires drag-start.
		// Later ones only fire drag.
		if (!m_Draged)
		{
			m_DragStartPos = GetTransform().position;
			//-- Base class
			if (m_DraggedStart != null)
				m_DraggedStart();

			if (m_DraggedStartTch != null)
				m_DraggedStartTch(this);

			/// Event interne
			if (m_EvtDraggedStart != null)
			{
				m_EvtDraggedStart.Invoke();
			}
			if (m_EvtDraggedStartTch != null)
			{
				m_EvtDraggedStartTch.Invoke(this);
			}

			ComputeDDelegate(m_DDraggedStart);
		}

		m_Draged = true;
		//-- Base class
		if (m_Dragged != null)
			m_Dragged();

		if (m_DraggedTch != null)
			m_DraggedTch(this);

		if (m_EvtDragged != null)
		{
			m_EvtDragged.Invoke();
		}
		if (m_EvtDraggedTch != null)
		{
			m_EvtDraggedTch.Invoke(this);
		}

		ComputeDDelegate(m_DDragged);
	}

	/**To receive a stationnary during a drag event
	*/
	public virtual void OnStationnary()
	{
		//-- Base class
		if (m_Staionnary != null)
			m_Staionnary();

		if (m_StaionnaryTch != null)
			m_StaionnaryTch(this);

		if (m_EvtStaionnary != null)
		{
			m_EvtStaionnary.Invoke();
		}
		if (m_EvtStaionnaryTch != null)
		{
			m_EvtStaionnaryTch.Invoke(this);
		}

		ComputeDDelegate(m_DStaionnary);
	}


	/**To receive mouse/touch over event
		*/
	public virtual void OnTouchOver()
	{
		m_IsHold = true;
		//-- Base class
		if (m_TouchOver != null)
			m_TouchOver();

		if (m_TouchOverTch != null)
			m_TouchOverTch(this);

		if (m_EvtTouchOver != null)
		{
			m_EvtTouchOver.Invoke();
		}
		if (m_EvtTouchOverTch != null)
		{
			m_EvtTouchOverTch.Invoke(this);
		}

		ComputeDDelegate(m_DTouchOver);
	}

	/**To receive when touch/mouse is out event
		*/
	public virtual void OnTouchExit()
	{
		m_IsHold = false;
		//-- Base class
		if (m_TouchExit != null)
			m_TouchExit();

		if (m_TouchExitTch != null)
			m_TouchExitTch(this);

		if (m_EvtTouchExit != null)
		{
			m_EvtTouchExit.Invoke();
		}
		if (m_EvtTouchExitTch != null)
		{
			m_EvtTouchExitTch.Invoke(this);
		}

		ComputeDDelegate(m_DTouchExit);
	}

	/// <summary>
	/// True between pointer down and pointer up. It turns the single pointer-down event into a
	/// touch-over on every frame.
	/// </summary>
	bool isPointerDown = false;
	void Update()
	{
		if (isPointerDown)
			OnTouchOver();

		ManualUpdate();
	}

	/// <summary>
	/// Compares mouse positions between physics steps, so the stationary event can fire several
	/// times per frame, or not at all, depending on frame rate.
	/// </summary>
	private void FixedUpdate()
    {
		// Drag Station : when finger is on screen and moving, but stationnary.
		if (IsDraged)
		{
			var isMousePositionStationary = Input.mousePosition == lastMousePosition;
			if (isMousePositionStationary)
			{
					OnStationnary();
			}
		}
		// Updated even when not dragging, so the first check after a drag starts compares against
		// a recent position.
		lastMousePosition = Input.mousePosition;
	}

	public virtual void ManualUpdate()
	{
	}

	/**If you need to make modifications (code) at user code 'LateUpdate', differed to it...
		*
		*  
		*  When you override this method, call it's base...
		*
		*/
	protected virtual void LateUpdate()
	{
		// Check touched up

		if (!IsHold && m_IsHoldLast)
			m_IsTouchedUp = true;
		else
			m_IsTouchedUp = false;

		// m_IsTouchedUp is true for exactly one LateUpdate: the frame when hold goes from true to
		// false.
		m_IsHoldLast = IsHold;
	}

	/** Gets the position of the touchable when he 'catch' the click, he doesn't move this when the pointer/finger is moving
		*/
	public Vector3 GetMyTouchPosition()
	{
		return m_TouchMgr.GetTchTouchPosition(this);
	}

    /** Returns the transform handles by this touchable
        */
    public Transform GetTransform()
    {
        // Root or defauklt component
        return GetRoot().transform;
    }

	/** Sets the root that decorelate methods 'GetTransform' and 'GetRoot(). Usefull for procedural object...
		*/
	public void SetRoot(GameObject _go)
	{
		m_Root = _go;
	}

	/** Gets the root transform... can be different of the mono object containing this...
		*/
	public GameObject GetRoot()
	{
		if (m_Root == null)
			return gameObject;
		else
			return m_Root;
	}

	private void RegisterDel_LL<T>(System.Action<T> _del, ref Dictionary<Component, List<System.Delegate>> _dico) where T : Component
	{

		// Only the first component of type T under the root is used. If there is none, the
		// delegate is silently not registered. Duplicate delegates for the same key are ignored.
		Component component = GetRoot().gameObject.GetComponentInChildren(typeof(T));
		if (component != null)
		{
			if (!_dico.ContainsKey(component))
			{
				_dico.Add(component, new List<System.Delegate>());
			}
			if (!_dico[component].Contains(_del))
			{
				_dico[component].Add(_del);
			}
		}
	}

	private void UnRegisterDel_LL<T>(System.Action<T> _del, ref Dictionary<Component, List<System.Delegate>> _dico) where T : Component
	{
		Component component = GetRoot().gameObject.GetComponentInChildren(typeof(T));
		if (component != null && _dico.ContainsKey(component) && _dico[component].Contains(_del))
		{
			_dico[component].Remove(_del);
		}
	}

	#region Region A Generate!!!!!!!!!

	public void AddTouchDown<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DTouchDown);
	}
	public void RmTouchDown<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DTouchDown);
	}

	public void AddTouchUp<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DTouchUp);
	}
	public void RmTouchUp<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DTouchUp);
	}


	public void AddTouchOver<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DTouchOver);
	}
	public void RmTouchOver<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DTouchOver);
	}

	public void AddTouchExit<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DTouchExit);
	}
	public void RmTouchExit<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DTouchExit);
	}


	public void AddClickedUp<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DClickedUp);
	}
	public void RmClickedUp<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DClickedUp);
	}

	public void AddDragged<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DDragged);
	}
	public void RmDragged<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DDragged);
	}

	public void AddDraggedStart<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DDraggedStart);
	}
	public void RmDraggedStart<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DDraggedStart);
	}

	public void AddDraggedEnd<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DDraggedEnd);
	}
	public void RmDraggedEnd<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DDraggedEnd);
	}

	public void AddStaionnary<T>(System.Action<T> _del) where T : Component
	{
		RegisterDel_LL<T>(_del, ref m_DStaionnary);
	}
	public void RmStaionnary<T>(System.Action<T> _del) where T : Component
	{
		UnRegisterDel_LL<T>(_del, ref m_DStaionnary);
	}

	#endregion

	/// <summary>
	/// Making the next touch-up report drag-end instead of a click only works if this is called
	/// after OnTouchDown, because OnTouchDown resets the flag.
	/// </summary>
	public void ForceDragToOn()
	{
		m_Draged = true;
	}

	/**
	*** To stop interaction for me- Do that when popup resolution appears...
	***
	***
	*/
	public void Stop()
	{
		m_IsHold = false;
		m_Draged = false;
		isPointerDown = false;
	}

	// IMPLEMENTATION OF IPointerDownHandler
	public void OnPointerDown(PointerEventData eventData)
	{
		OnTouchDown();
		// Set after OnTouchDown, so the over event starts on the next Update, not in this call.
		isPointerDown = true;
	}

	// IMPLEMENTATION OF IPointerUpHandler
	public void OnPointerUp(PointerEventData eventData)
	{
		OnTouchUp();
		isPointerDown = false;
	}

	// IMPLEMENTATION OF IBeginDragHandler
	public void OnBeginDrag(PointerEventData eventData)
	{
		OnDrag();
	}

	// IMPLEMENTATION OF IDragHandler  
	public void OnDrag(PointerEventData eventData)
	{
		OnDrag();
	}

	// IMPLEMENTATION OF IEndDragHandler
	public void OnEndDrag(PointerEventData eventData)
	{

	}

	// IMPLEMENTATION OF IPointerExitHandler
	public void OnPointerExit(PointerEventData eventData)
	{

	}
}
