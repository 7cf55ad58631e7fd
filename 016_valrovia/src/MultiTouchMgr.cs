/*
 * Each tick reads the current touches from a controller chosen at construction, raycasts each new
 * touch into the scene to find a Touchable, and records in m_DID which finger id owns which
 * Touchable. Later Moved, Stationary and Ended touches of that finger reach the same object
 * through this mapping. The resulting gesture state, current touchable and drag flag are exposed
 * as properties. They are reset to None, null and false whenever a frame produces no touch or
 * input is blocked. Layers registered by name are left out of the raycast, and Clean drops
 * destroyed Touchables from both collections.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using System;
using System.Text;

/// <summary>
/// Cette classe unifie la détection des touches sur un écran d'ordi ou de tablette.
/// Se base sur la class Touch
/// </summary>
public class MultiTouchMgr : ITickable
{
    /// <summary>
    /// Per-frame gesture state; None means no touch was processed this frame, which also makes
    /// ManualUpdate clear the current touchable.
    /// </summary>
    public enum TouchState {
        ClickDown,
        ClickUp,
        Stationnary,
        Drag,
        None,
    }
    
    private Camera camera;
    /// <summary>
    /// Lazily caches Camera.main; Unity's overloaded bool test treats a destroyed camera as
    /// missing, so the lookup runs again after the cached camera is gone.
    /// </summary>
    public Camera Camera {
        get {
            if (!camera)
            {
                camera = Camera.main;
            }
            return camera;
        }
    }

    public TouchCtrlBase TouchCrtl {
        get {
            return m_CurrentCrtl;
        }
    }
    
    //list des layer qu'il faut ignorer.
    /*
     * exemple :
     * widgets : raycasttarget UI
     * hand : main visible derantl a l'écran
     */
    private List<int> m_LIgnoredLayers = new List<int>();
    
    /// <summary>
    /// Names are turned into layer indices with LayerMask.NameToLayer at call time, and a layer
    /// already in the list is not added twice.
    /// </summary>
    public void RegisterIgnoredLayer(params string[] _layers)
    {
        foreach (string layer in _layers)
        {
            RegisterIgnoredLayer_LL(layer);
        }
    }
    
    public void UnRegisterIgnoredLayer(params string[] _layers)
    {
        foreach (string layer in _layers)
        {
            UnRegisterIgnoredLayer_LL(layer);
        }
    }
    
    private void UnRegisterIgnoredLayer_LL(string _layerName)
    {
        int layer = LayerMask.NameToLayer(_layerName);
        // List.Remove deletes only the first match, which is enough because registration never
        // stores the same layer twice.
        m_LIgnoredLayers.Remove(layer);
    }
    
    private void RegisterIgnoredLayer_LL(string _layerName)
    {
        int layer = LayerMask.NameToLayer(_layerName);
        if (m_LIgnoredLayers.Contains(layer) == false)
        {
            m_LIgnoredLayers.Add(layer);
        }
    }

    TouchState m_CurrentState = TouchState.None;
    public TouchState CurrentState
    {
        get { return m_CurrentState; }
    }

    /// <summary>
    /// Set when a Moved phase is seen and cleared on a new Began, so it stays true through later
    /// Stationary frames of the same press.
    /// </summary>
    bool m_HasStartDraging = false;
    public bool HasStartDraging
    {
        get { return m_HasStartDraging; }
    }

    Touchable m_CurrentTouchable = null;
    public Touchable CurrentTouchable
    {
        get { return m_CurrentTouchable;}
    }

    public MultiTouchMgr()
    {
        Init();
    }

    /// <summary>
    /// A new Touchable starts with id -1, meaning no finger owns it; the HashSet and the dictionary
    /// are updated together.
    /// </summary>
    public void Register(Touchable _t) {
        if (!m_LTouchable.Contains(_t))
        {
            m_LTouchable.Add(_t);
            m_DID.Add(_t, -1);
        }
    }

	Touchable m_FocusedTouchable = null;
	public Touchable FocusedTouchable{
        get{
            return m_FocusedTouchable;
        }
    }

    /// <summary>
    /// Hands the finger owned by _old over to _new, so the ongoing touch keeps driving the
    /// replacement; TouchClone calls it when a drag spawns a copy. _new is registered even if _old
    /// is null or unknown, but the id transfer and focus change happen only when _old is
    /// registered.
    /// </summary>
    public void ReplaceTouchable(Touchable _old, Touchable _new)
    {
        Register(_new);
        if (_old != null && m_LTouchable.Contains(_old))
        {
            //on retire l'ancien
            if (_old == m_CurrentTouchable)
            {
                m_CurrentTouchable = _new;
            }
            // The id is read before _old is reset to -1, otherwise the handover would pass -1 to
            // _new.
            int id = GetTouchableID(_old);
            m_DID[_old] = -1;
            //on add le nouveau a la place
            m_DID[_new] = id;
            m_FocusedTouchable = _new;
        }
    }
    
    public void UnRegister(Touchable _t) {
        m_LTouchable.Remove(_t);
        m_DID.Remove(_t);
    }

    //Liste des elements Touchable qui sont dans la scene
    HashSet<Touchable> m_LTouchable;
    //gestion des ID utilisé par les Touchable
    Dictionary<Touchable, int> m_DID;

    TouchCtrlBase m_CurrentCrtl;
    
    /// <summary>
    /// Init List + ICtrl
    /// </summary>
    void Init() {
        // The tablet controller is used only when the platform is mobile and multitouch is already
        // enabled at this point; any other case uses the mouse emulation.
        if (Application.isMobilePlatform && Input.multiTouchEnabled)
        {
            m_CurrentCrtl = new TabletteTouchCtrl();
        }
        else
        {
            m_CurrentCrtl = new MouseTouchCtrl();
        }

        m_LTouchable = new HashSet<Touchable>();
        // Initial capacity of 100 entries; the dictionary grows past that if more Touchables
        // register.
        m_DID = new Dictionary<Touchable, int>(100);
        // Set after the controller is chosen, so the check above sees the platform's initial
        // setting.
        Input.multiTouchEnabled = true;
    }

    /// <summary>
    /// Calcule en commencant pas la liste des Touchable.
    /// Optimisé.
    /// </summary>
    private void ComputeUsingTouch_LL(Touch[] _lTch, Camera camera)
    {
        int size = _lTch.Length;
        // With several touches, each iteration overwrites m_CurrentState and m_CurrentTouchable,
        // so the reported values come from the last touch in the array.
        for (int i = 0; i < size; i++)
        {
            Touch tch = _lTch[i];
            // On Began, any Touchable the same finger id still owns is released to -1 before the
            // raycast, so one finger id never maps to two objects. An object that is hit but not
            // yet registered is registered on the fly.
            if (tch.phase == TouchPhase.Began)
            {
                m_HasStartDraging = false;
                m_CurrentState = TouchState.ClickDown;
                Touchable previous = GetTouchableFromTouchID(tch.fingerId);
                if (previous != null)
                {
                    m_DID[previous] = -1;
                }
                Touchable tchable = GetTouchableAtPosition(tch.position, camera);
                if (tchable != null)
                {
                    if (!m_LTouchable.Contains(tchable))
                    {
                        Register(tchable);
                    }
                    m_CurrentTouchable = tchable;
                    m_DID[tchable] = tch.fingerId;
                }
            }
            else if (tch.phase == TouchPhase.Moved || tch.phase == TouchPhase.Stationary)
            {
                
                // Moved and Stationary do not raycast; they follow the mapping set at Began, so a
                // drag keeps its object even after the pointer leaves it.
                Touchable tchable = GetTouchableFromTouchID(tch.fingerId);

                if(tch.phase == TouchPhase.Moved)
                {
                    m_HasStartDraging = true;
                    m_CurrentState = TouchState.Drag;
                }
                if (tch.phase == TouchPhase.Stationary)
                {                    
                    m_CurrentState = TouchState.Stationnary;
                }
                if (tchable != null)
                {
                    m_CurrentTouchable = tchable;                    
                }
                
            }
            else if (tch.phase == TouchPhase.Ended || tch.phase == TouchPhase.Canceled)
            {
                // Ended and Canceled release the mapping but still report the object as current
                // for this frame, so callers can react to the release.
                m_CurrentState = TouchState.ClickUp;
                Touchable tchable = GetTouchableFromTouchID(tch.fingerId);
                if (tchable != null)
                {
                    m_CurrentTouchable = tchable;
                    m_DID[tchable] = -1;
                }
            }

        }
    }

    /// <summary>
    /// While true, ManualUpdate reads no touches and clears the state each frame; finger mappings
    /// in m_DID are left as they are.
    /// </summary>
    public bool m_BlockInput = false;
    /// <summary>
    /// Update de la class, appelé au Update du MB
    /// </summary>
    public void ManualUpdate()
    {
        // Reading the property also fills the cached camera field, and that field is what gets
        // passed to ComputeUsingTouch_LL below.
        if (!Camera){
            return;
        }
        if (m_BlockInput)
        {
            m_CurrentState = TouchState.None;
            m_CurrentTouchable = null;
            m_HasStartDraging = false;
            return;
        }        
        // Reset first so that a frame in which no touch is processed ends as None.
        m_CurrentState = TouchState.None;

        ComputeUsingTouch_LL(m_CurrentCrtl.Touches(),camera);

        if (m_CurrentState == TouchState.None)
        {
            m_CurrentTouchable = null;
            m_HasStartDraging = false;
        }

        m_CurrentCrtl.Clean();
    }

    /// <summary>
    /// Linear scan over the m_DID keys that skips destroyed entries; because -1 marks an unowned
    /// Touchable, passing -1 returns the first unowned one rather than null.
    /// </summary>
    public Touchable GetTouchableFromTouchID(int _id)
    {
        Touchable ress = null;
        foreach (Touchable item in m_DID.Keys)
        {
            if (item != null)
            {
                if (m_DID.ContainsKey(item) && m_DID[item] == _id)
                {
                    ress = item;
                    break;
                }
            }
        }
        return ress;
    }

    /// <summary>
    /// Returns -1 when the Touchable is not registered, the same value that means no finger owns
    /// it.
    /// </summary>
    int GetTouchableID(Touchable _tch)
    {
        int ret = -1;
        if (m_LTouchable.Contains(_tch))
        {
            if (m_DID.ContainsKey(_tch))
            {
                ret = m_DID[_tch];
            }
        }
        return ret;
    }
    
    /// <summary>
    /// Raycast avec physics3D et physics2D
    /// </summary>
    /// <param name="Pos"></param>
    /// <returns></returns>
    public Touchable GetTouchableAtPosition(Vector2 Pos)
    {
        return GetTouchableAtPosition(Pos, Camera);
    }
    
    public Touchable GetTouchableAtPosition(Vector2 Pos, Camera camera)
    {
        Vector3 pos = new Vector3(Pos.x, Pos.y, 0);
        Touchable ret = null;
        // cast from origin of camera to pos. Ret is the first element hit
        {
            RaycastHit hit;
            Ray ray = camera.ScreenPointToRay(pos);
            
            //build ignore layer flag
            int layerMask = 0;
            // Example: ignoring layers 5 and 8 sets 32 | 256 = 288; the inversion then keeps every
            // other layer. With nothing registered the mask becomes ~0, which is all layers.
            for (int i = 0; i < m_LIgnoredLayers.Count; i++)
            {
                //on ajoute les layer
                layerMask |= 1 << m_LIgnoredLayers[i];
            }
            //on inverse, on selectionne ceux qui ne sont pas inclue
            layerMask = ~layerMask;


            // 3D physics is tried first, and the 2D raycast runs only when it hits nothing, so any
            // 3D hit wins over a 2D collider; both use a maximum distance of 10000.
            if (Physics.Raycast(ray, out hit, 10000, layerMask))
            {
                // A hit collider without a Touchable component gives null; the ray is not
                // continued to look for one further along.
                ret = hit.collider.GetComponent<Touchable>();
            }
            else
            {
                RaycastHit2D hit2D = Physics2D.Raycast(ray.origin, ray.direction, 10000, layerMask);
                if (hit2D.collider != null)
                {
                    ret = hit2D.collider.GetComponent<Touchable>();
                }
            }
        }
        if (ret != null)
        {
            // A disabled Touchable is treated as if nothing were hit.
            if (!ret.enabled)
            {
                ret = null;
            }
        }
        return ret;
    }

    /// <summary>
    /// Without a camera the raw screen position is returned. Otherwise ScreenToWorldPoint uses the
    /// z of the screen position as the distance from the camera, and Input.mousePosition has z 0.
    /// </summary>
    public Vector3 MouseWorld()
    {
        Camera cam = Camera;
        if (!cam)
        {
            return Input.mousePosition;
        }
        Vector3 ret = MousePosition();
        ret = cam.ScreenToWorldPoint(ret);
        return ret;
    }

    /// <summary>
    /// test si l'id utilisé correspond au touch
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Touch GetTouchFromFingerID(int id)
    {
        // Starts from a default Touch, so a finger id that is not found gives a zero position.
        Touch ret = new Touch();
        GetTouchFromFingerID_LL(id, m_CurrentCrtl.Touches(), ref ret);
        return ret;
    }

    /// <summary>
    /// Optimisé
    /// </summary>
    bool GetTouchFromFingerID_LL(int id, Touch[] _lTch, ref Touch _tch)
    {
        bool ret = false;
        int size = _lTch.Length;
        for (int i = 0; i < size; i++)
        {
            Touch tch = _lTch[i];
            // There is no break, so if several touches share the id, the last one in the array
            // wins.
            if (tch.fingerId == id)
            {
                _tch = tch;
                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// La position de l'objet, en se basant sur son Tchable
    /// </summary>
    /// <param name="_tch"></param>
    /// <returns></returns>
    public Vector3 GetTchTouchPosition( Touchable _tch)
    {
        return GetTchTouchPosition(GetTouchableID(_tch));
    }
    
    /// <summary>
    /// sinon position en utilisant l'id
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public Vector3 GetTchTouchPosition( int _id)
    {
        // A zero position, which is also what an unmatched finger id gives, falls back to the
        // controller's mouse position; a real touch at the exact screen origin takes the same
        // path.
        Vector3 ret = GetTouchFromFingerID(_id).position;
        if (ret == Vector3.zero)
        {
            ret = MousePosition();
        }
        return ret;
    }

    public int GetTouchCount()
    {
        return m_CurrentCrtl.TouchCount;
    }

    public Vector3 GetTouchPosFromIdx(int _index)
    {
        Vector3 ret = Vector3.zero;
        GetTouchPosFromIdx_LL(_index, m_CurrentCrtl.Touches(), ref ret);
        return ret;
    }

    /// <summary>
    /// Optimisé
    /// </summary>
    bool GetTouchPosFromIdx_LL(int _index, Touch[] _lTch, ref Vector3 _pos)
    {
        // Only Began, Stationary and Moved touches count, so _index refers to active touches; for
        // example, with touches [Ended, Moved], index 0 gives the Moved one. An out-of-range index
        // leaves _pos at the caller's zero.
        bool ret = false;

        List<Touch> l = new List<Touch>();
        int size = _lTch.Length;
        for (int i = 0; i < size; i++)
        {
            Touch tch = _lTch[i];
            if (tch.phase == TouchPhase.Began || tch.phase == TouchPhase.Stationary || tch.phase == TouchPhase.Moved)
            {
                l.Add(tch);
            }
        }
        if (_index < l.Count && _index >= 0)
        {
            _pos = l[_index].position;
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// récupère la posiiton de la souris
    /// </summary>
    /// <returns></returns>
    public Vector3 MousePosition()
    {
        Vector3 ret = Vector3.zero;

        
        ret = m_CurrentCrtl.MousePosition;

        
        return ret;
    }

    /// <summary>
    /// Nettoyage du cache
    /// </summary>
    public void Clean()
    {
        // Destroyed Unity objects compare equal to null, so this removes Touchables whose objects
        // have been destroyed.
        m_LTouchable.RemoveWhere((Touchable t) => { return t == null; });

        // Kept entries are copied into a new dictionary, because entries cannot be removed while
        // the Keys collection is being iterated.
        Dictionary<Touchable, int> newDID = new Dictionary<Touchable, int>();
        foreach (Touchable item in m_DID.Keys)
        {
            if (item != null)
            {
                if (m_DID.ContainsKey(item))
                {
                    newDID.Add(item, m_DID[item]);
                }
            }
        }
        m_DID.Clear();
        m_DID = newDID;
    }

    /// <summary>
    /// test utilisateur seulement
    /// </summary>
    /// <returns></returns>
    public string Info()
    {
        StringBuilder ss = new StringBuilder();
        Touch[] lTch = m_CurrentCrtl.Touches();
        // The first line shows the array length, then the controller's active count; they differ
        // when touches are Ended or Canceled.
        ss.Append(lTch.Length).Append(" - ").Append(m_CurrentCrtl.TouchCount).Append("\n");
        for (int i = 0; i < lTch.Length; i++)
        {
            ss.Append(i).Append(" : ").Append(lTch[i].fingerId).Append(" - ").Append(lTch[i].phase).Append("\n");
        }

        return ss.ToString();
    }

    /// <summary>
    /// Zenject calls Tick every frame on bound ITickable instances, so ManualUpdate runs without a
    /// MonoBehaviour.
    /// </summary>
    public void Tick()
    {
        ManualUpdate();
    }
}
