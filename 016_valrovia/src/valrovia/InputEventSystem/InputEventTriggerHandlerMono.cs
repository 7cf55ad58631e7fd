/*
 * Receives Unity EventSystem pointer and drag callbacks on this object and relays each one to
 * every controller the registered IInputEventSystem lists as selected. For each controller it asks
 * SelectObjects(root) for the objects to act on, maps the event type to the matching controller
 * method, calls it, then raises onEventReceived with the same data. Register must run first: until
 * it stores the manager, events are dropped. A drag that begins after pointer down suppresses the
 * following click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.GeometryBoard;

namespace VALROVIA.InputEventSystem
{
    public class InputEventTriggerHandlerMono : MonoBehaviour, 
    IInputEventTriggerHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [SerializeField]
        protected GameObject root;
        protected IInputEventSystem inputEventHandlerManager;
        public GameObject Root
        {
            get { return root; }
        }

        /// <summary>
        /// Reset on pointer down, set on begin drag and checked on click. This keeps a drag from
        /// also counting as a click.
        /// </summary>
        bool draged = false;

        public virtual void Register(IInputEventSystem _manager)
        {
            inputEventHandlerManager = _manager;
            inputEventHandlerManager.AddInputEventController(this);
        }

        public virtual void Unregister(IInputEventSystem _manager)
        {
            // Uses the manager stored by Register, not the argument. Calling this before Register
            // dereferences null.
            inputEventHandlerManager.RemoveInputEventController(this);
        }

        protected virtual void HandleEvent(IInputEventController _inputHandler, PointerEventData _eventData, System.Action<PointerEventData, object[]> _func)
        {
            // Runs _func once for a single given controller. A null controller is ignored.
            if(_inputHandler != null)
            {
                object [] objs = _inputHandler.SelectObjects(root);
                _func(_eventData, objs);
            }
        }

        protected System.Action<PointerEventData, object[]> GetEvent(IInputEventController _inputHandler, InputEventType _eventType)
        {
            System.Action<PointerEventData, object[]> resultAction = null;

            switch (_eventType)
            {
                case InputEventType.BEGIN_DRAG:
                    resultAction = _inputHandler.BeginDrag;
                    break;
                case InputEventType.DRAG:
                    resultAction = _inputHandler.Drag;
                    break;
                case InputEventType.END_DRAG:
                    resultAction = _inputHandler.EndDrag;
                    break;
                case InputEventType.POINTER_DOWN:
                    resultAction = _inputHandler.PointerDown;
                    break;
                case InputEventType.POINTER_UP:
                    resultAction = _inputHandler.PointerUp;
                    break;
                case InputEventType.CLICKED:
                    resultAction = _inputHandler.Clicked;
                    break;
            }

            // An event type without a case stays null, and HandleEvent then skips the controller
            // call.
            return resultAction;            
        }

        public event System.Action<IInputEventController, PointerEventData, object[], InputEventType> onEventReceived;

        protected virtual void HandleEvent(PointerEventData _eventData, InputEventType _eventType)
        {
            if(inputEventHandlerManager != null)
            {
                var selectedInputReceivers = inputEventHandlerManager.SelectedInputHandler;
                // Indexed loop over the manager's current list. Null entries are skipped.
                for(int i =0; i < selectedInputReceivers.Count; i++)
                {
                    if(selectedInputReceivers[i] != null)
                    {
                        object[] objs = selectedInputReceivers[i].SelectObjects(root);
                        var evt = GetEvent(selectedInputReceivers[i], _eventType);
                        if(evt!=null)
                        {
                            evt(_eventData, objs);
                        }

                        // Raised for each non-null controller even when no controller method was
                        // mapped for the event type.
                        if( onEventReceived != null)
                        {
                            onEventReceived(selectedInputReceivers[i], _eventData, objs, _eventType);
                        }
                    }
                }
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            draged = true;
            HandleEvent(eventData, InputEventType.BEGIN_DRAG);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            HandleEvent(eventData, InputEventType.DRAG);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            HandleEvent(eventData, InputEventType.END_DRAG);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Skips the click if a drag began since the last pointer down.
            if (draged)
                return;

            HandleEvent(eventData, InputEventType.CLICKED);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            draged = false;
            HandleEvent(eventData, InputEventType.POINTER_DOWN);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            HandleEvent(eventData, InputEventType.POINTER_UP);
        }
    }
}
