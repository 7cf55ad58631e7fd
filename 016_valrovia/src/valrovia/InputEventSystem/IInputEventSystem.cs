/*
 * Tracks input controllers and listeners: trigger handlers and listeners are added and removed,
 * and controllers are selected and unselected. onSelectedInputHandlerChange carries a list of
 * controllers of the same type as SelectedInputHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.InputEventSystem
{
	public interface IInputEventSystem 
	{
		List<IInputEventController> SelectedInputHandler					{get;}
	    event Action<List<IInputEventController>> onSelectedInputHandlerChange;

		void AddInputEventController(IInputEventTriggerHandler _inputEventController);
		void RemoveInputEventController(IInputEventTriggerHandler _inputEventController);
		void SelectInputHandler(IInputEventController _inputEventHandler);
		void UnselectInputHandler(IInputEventController _inputEventHandler);
		void AddInputEventListener(IInputEventSystemListener _inputEventListener);
		void RemoveInputEventListener(IInputEventSystemListener _inputEventListener);
	}
}
