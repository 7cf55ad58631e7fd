/*
 * UI version of KeybordableBondDsp: stores an integer, writes it to its NumberBondDisplayer, tints
 * an Image background for errors and raises OnSelected on Select unless locked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class NumberBondKeyboardControllerCanvas : NumberBondKeyboardController
	{
		[SerializeField] NumberBondDisplayer bond;
		[SerializeField] Image backGround;
		/// <summary>
		/// Placeholder written by ResetValue, which also zeroes Value, so a reset slot and an
		/// entered 0 both report 0.
		/// </summary>
		string m_DefaultVal = "…";
		bool isLocked;
		int m_Value;
		static Color Color_pink = new Color(1, 0.7f, 0.7f);
		event System.Action<INumberBondKeyboardController> onSelected;
		
		public override int Value => m_Value;
		public override NumberBondDisplayer Bond => bond;
		public override bool IsLocked
		{
			get => isLocked;
			set => isLocked = value;
		}

		public override Action<INumberBondKeyboardController> OnSelected
		{
			get => onSelected;
			set => onSelected = value;
		}

		public override void SetValue(int _Value)
		{
			m_Value = _Value;
			bond.SetValue(_Value.ToString());
		}

		public override void Select()
		{
			if (isLocked)
				return;
			onSelected?.Invoke(this);
		}

		/// <summary>
		/// Does nothing here, whatever closeInput is.
		/// </summary>
		public override void UnSelect(bool closeInput)
		{
		} 

		public override void ResetValue()
		{
			bond.SetValue(m_DefaultVal);
			m_Value = 0;
		}

		public override void ClearErrorState()
		{
			if (backGround != null)
			{
				backGround.color = Color.white;
			}
		}

		public override void ShowErrorState()
		{
			if (backGround != null)
			{
				// Pink is full red with 0.7 green and blue, and ClearErrorState restores white.
				backGround.color = Color_pink;
			}
		}

		public override void SetBackgroundScale(float sc)
		{
			if (backGround != null)
			{
				backGround.transform.localScale = new Vector3(sc,sc,1);
			}
		}
	}
}
