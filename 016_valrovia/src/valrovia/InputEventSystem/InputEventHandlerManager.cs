/*
 * Keeps trigger sources and listeners in lists without duplicates, and forwards pointer events
 * from selected controllers to the listeners. Selecting a controller marks it, subscribes Dispatch
 * to its onEvent and announces the selection; unselecting undoes each step.
 */
using System;
using System.Collections.Generic;

namespace VALROVIA.InputEventSystem
{
	/// <summary>
	/// Keeps the registered triggers and the selected handlers; every event a selected handler raises goes to the listeners.
	/// </summary>
	public class InputEventHandlerManager : IInputEventSystem
	{
		readonly List<IInputEventTriggerHandler> triggers = new List<IInputEventTriggerHandler>();
		readonly List<IInputEventSystemListener> listeners = new List<IInputEventSystemListener>();

		public List<IInputEventController> SelectedInputHandler { get; } = new List<IInputEventController>();
		public event Action<List<IInputEventController>> onSelectedInputHandlerChange;

		public void AddInputEventController(IInputEventTriggerHandler _inputEventController)
		{
			if (!triggers.Contains(_inputEventController)) triggers.Add(_inputEventController);
		}

		public void RemoveInputEventController(IInputEventTriggerHandler _inputEventController) => triggers.Remove(_inputEventController);

		public void SelectInputHandler(IInputEventController _inputEventHandler)
		{
			// This guard keeps Dispatch from being subscribed twice, which would deliver every
			// event twice.
			if (SelectedInputHandler.Contains(_inputEventHandler)) return;
			SelectedInputHandler.Add(_inputEventHandler);
			_inputEventHandler.Select(true);
			_inputEventHandler.onEvent += Dispatch;
			// Subscribers get the live list itself, so they see any later selection changes.
			onSelectedInputHandlerChange?.Invoke(SelectedInputHandler);
		}

		public void UnselectInputHandler(IInputEventController _inputEventHandler)
		{
			// A controller that was not selected is neither unsubscribed nor announced.
			if (!SelectedInputHandler.Remove(_inputEventHandler)) return;
			_inputEventHandler.Select(false);
			_inputEventHandler.onEvent -= Dispatch;
			onSelectedInputHandlerChange?.Invoke(SelectedInputHandler);
		}

		public void AddInputEventListener(IInputEventSystemListener _inputEventListener)
		{
			if (!listeners.Contains(_inputEventListener)) listeners.Add(_inputEventListener);
		}

		public void RemoveInputEventListener(IInputEventSystemListener _inputEventListener)
		{
			listeners.Remove(_inputEventListener);
		}

		void Dispatch(IInputEventController _controller, UnityEngine.EventSystems.PointerEventData _data, object[] _args, InputEventType _type)
		{
			// Looping over a copy lets a listener add or remove listeners while it handles an
			// event.
			foreach (var listener in listeners.ToArray()) listener.ReceiveEvent(_controller, _data, _args, _type);
		}
	}
}
