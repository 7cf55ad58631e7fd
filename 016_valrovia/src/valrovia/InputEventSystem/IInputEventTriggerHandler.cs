using UnityEngine;

namespace VALROVIA.InputEventSystem
{
	/// <summary>
	/// A source of pointer events on Root that hands them to the handlers the system has selected.
	/// </summary>
	public interface IInputEventTriggerHandler
	{
		GameObject Root { get; }
		void Register(IInputEventSystem _manager);
		void Unregister(IInputEventSystem _manager);
	}
}
