/*
 * Abstract base for components acting as keyboard-editable bond slots: subclasses hold the integer
 * value, lock flag, selection callback and error tint, and expose the NumberBondDisplayer they
 * write to.
 */
using TalreLin.School.Activities.NumberBond3_Sandbox;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public abstract class NumberBondKeyboardController : MonoBehaviour, INumberBondKeyboardController, IKeyboardable
	{
		public abstract bool IsLocked { get; set; }

		public abstract void ClearErrorState();
		public abstract Action<INumberBondKeyboardController> OnSelected { get; set; }
		public abstract void ResetValue();
		public abstract void Select();
		public abstract void SetBackgroundScale(float sc);
		public abstract void SetValue(int _Value);
		public abstract void ShowErrorState();
		public abstract void UnSelect(bool closeInput);
		public abstract int Value { get; }
		public abstract NumberBondDisplayer Bond { get; }
	}
}
