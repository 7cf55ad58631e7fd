/*
 * Receives input events from an input event system: it registers with a manager, and ReceiveEvent
 * gets the controller, pointer data, arguments and event type.
 */
using UnityEngine.EventSystems;

namespace VALROVIA.InputEventSystem
{
	public interface IInputEventSystemListener
	{
		void Register(IInputEventSystem _manager);
		void Unregister(IInputEventSystem _manager);
		void ReceiveEvent(IInputEventController _eventHandler, PointerEventData _pointerData, object[] _args, InputEventType _eventType);
	}
}
