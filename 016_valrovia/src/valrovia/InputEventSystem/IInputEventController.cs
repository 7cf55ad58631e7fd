/*
 * Defines a UI element that takes pointer input. Each pointer method receives the event data and
 * extra arguments, and a matching event carries the controller, the data and those arguments.
 * onEvent carries the same values plus an InputEventType, so one handler can take every kind of
 * event.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace VALROVIA.InputEventSystem
{
	public interface IInputEventController
	{
		event Action<IInputEventController, PointerEventData, object[]> onBeginDrag;
		event Action<IInputEventController, PointerEventData, object[]> onDrag;
		event Action<IInputEventController, PointerEventData, object[]> onEndDrag;
		event Action<IInputEventController, PointerEventData, object[]> onPointerDown;
		event Action<IInputEventController, PointerEventData, object[]> onPointerUp;
		event Action<IInputEventController, PointerEventData, object[]> onClicked;

		event Action<IInputEventController, PointerEventData, object[], InputEventType> onEvent;

		object[] SelectObjects(GameObject _root);
		void Select(bool _value);
		void BeginDrag(PointerEventData _eventData, params object[] _args);
		void Drag(PointerEventData _eventData, params object[] _args);
		void EndDrag(PointerEventData _eventData, params object[] _args);
		void PointerDown(PointerEventData _eventData, params object[] _args);
		void PointerUp(PointerEventData _eventData, params object[] _args);
		void Clicked(PointerEventData _eventData, params object[] _args);
	}
}
