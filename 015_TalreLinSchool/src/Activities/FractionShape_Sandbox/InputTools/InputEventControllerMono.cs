/*
 * Base controller for input tools. Each action method raises its own event and then the shared
 * onEvent with the matching InputEventType, so a single listener can follow every action. Tools
 * override SelectObjects to choose what they act on and pass the result as the args of the action
 * methods; the same array reaches both events.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VALROVIA.InputEventSystem
{
    /// <summary>
    /// Base of the input tools: each action raises its own event and onEvent; tools override
    /// SelectObjects to pick what they act on and call the base to report the action.
    /// </summary>
    public class InputEventControllerMono : MonoBehaviour, IInputEventController
    {
        public event Action<IInputEventController, PointerEventData, object[]> onBeginDrag;
        public event Action<IInputEventController, PointerEventData, object[]> onDrag;
        public event Action<IInputEventController, PointerEventData, object[]> onEndDrag;
        public event Action<IInputEventController, PointerEventData, object[]> onPointerDown;
        public event Action<IInputEventController, PointerEventData, object[]> onPointerUp;
        public event Action<IInputEventController, PointerEventData, object[]> onClicked;
        public event Action<IInputEventController, PointerEventData, object[], InputEventType> onEvent;

        protected bool selected;

        /// <summary>
        /// The default acts on the root itself as a one-element array. InputEventDropArea takes
        /// args[0] as the dropped object, so the picked object should come first.
        /// </summary>
        public virtual object[] SelectObjects(GameObject _root)
        {
            return new object[] { _root };
        }

        public virtual void Select(bool _value)
        {
            selected = _value;
        }

        /// <summary>
        /// An override that does not call the base raises neither its own event nor onEvent.
        /// </summary>
        public virtual void BeginDrag(PointerEventData _eventData, params object[] _args) => Raise(onBeginDrag, _eventData, _args, InputEventType.BEGIN_DRAG);
        public virtual void Drag(PointerEventData _eventData, params object[] _args) => Raise(onDrag, _eventData, _args, InputEventType.DRAG);
        public virtual void EndDrag(PointerEventData _eventData, params object[] _args) => Raise(onEndDrag, _eventData, _args, InputEventType.END_DRAG);
        public virtual void PointerDown(PointerEventData _eventData, params object[] _args) => Raise(onPointerDown, _eventData, _args, InputEventType.POINTER_DOWN);
        public virtual void PointerUp(PointerEventData _eventData, params object[] _args) => Raise(onPointerUp, _eventData, _args, InputEventType.POINTER_UP);
        public virtual void Clicked(PointerEventData _eventData, params object[] _args) => Raise(onClicked, _eventData, _args, InputEventType.CLICKED);

        void Raise(Action<IInputEventController, PointerEventData, object[]> _event, PointerEventData _eventData, object[] _args, InputEventType _type)
        {
            // The specific event fires before onEvent; if one of its handlers throws, onEvent is
            // not raised.
            _event?.Invoke(this, _eventData, _args);
            onEvent?.Invoke(this, _eventData, _args, _type);
        }
    }
}
