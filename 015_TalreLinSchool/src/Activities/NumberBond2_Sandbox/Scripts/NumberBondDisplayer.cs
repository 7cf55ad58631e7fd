/*
 * Abstract contract for a bond value display, implemented by BondDsp on world renderers and
 * NumberBondDisplayerCanvas on UI; the mode's sign selects value, equation or hidden.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public abstract class NumberBondDisplayer:MonoBehaviour, INumberBondDisplayer
	{
		public abstract string TextValue { get; }

		public abstract void SetMode(int _mode);

		public abstract void Show();

		public abstract void Hide();

		public abstract ActionBase Show_LL(bool _value);

		public abstract void SetEqt(string _eqt);

		public abstract void SetValue(string _value);

		public abstract void SwitchMode();
	}
}
