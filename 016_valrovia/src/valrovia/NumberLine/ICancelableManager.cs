/*
 * Holds a list of cancelables with add and remove methods, a Cancel method and an onCancel event.
 */
using System;
using System.Collections.Generic;

namespace VALROVIA.NumberLine
{
	public interface ICancelableManager
	{
		List<ICancelable> CurrentCancelables { get; }

		void AddCancelable(ICancelable _cancelable);
		void RemoveCancelable(ICancelable _cancelable);
		void Cancel();

		event Action onCancel;
	}
} 
