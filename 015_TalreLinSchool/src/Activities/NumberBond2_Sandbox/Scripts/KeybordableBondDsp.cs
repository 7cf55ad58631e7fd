/*
 * Keyboard-entry slot for a bond value. It keeps an integer and writes its text to a
 * NumberBondDisplayer. It tints a SpriteRenderer background pink for error state and white when
 * cleared, and raises OnSelected on Select unless locked.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class KeybordableBondDsp : NumberBondKeyboardController
	{
		[SerializeField] NumberBondDisplayer m_Bond;
		[SerializeField] SpriteRenderer m_BackGround;
		/// <summary>
		/// Placeholder text written by ResetValue, which also sets Value to 0.
		/// </summary>
		string m_DefaultVal = "…";
		bool isLocked;
		int m_Value;
		static Color Color_pink = new Color(1, 0.7f, 0.7f);
		
		
		
		
		public override int Value => m_Value;
		public override NumberBondDisplayer Bond => m_Bond;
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

		event System.Action<INumberBondKeyboardController> onSelected;
		
		
		public override void SetValue(int _Value)
		{
			m_Value = _Value;
			m_Bond.SetValue(_Value.ToString());
		}

		public override void Select()
		{
			// While locked, Select returns without raising OnSelected.
			if (isLocked)
				return;
			onSelected?.Invoke(this);
		}

		public override void UnSelect(bool closeInput)
		{
		}

		public override void ResetValue()
		{
			m_Bond.SetValue(m_DefaultVal);
			m_Value = 0;
		}

		public override void ClearErrorState()
		{
			if (m_BackGround != null)
			{
				m_BackGround.color = Color.white;
			}
		}

		public override void ShowErrorState()
		{
			if (m_BackGround != null)
			{
				m_BackGround.color = Color_pink;
			}
		}

		public override void SetBackgroundScale(float sc)
		{
			if (m_BackGround != null)
			{
				// Scales x and y uniformly and keeps z at 1.
				m_BackGround.transform.localScale = new Vector3(sc,sc,1);
			}
		}
	}
}
