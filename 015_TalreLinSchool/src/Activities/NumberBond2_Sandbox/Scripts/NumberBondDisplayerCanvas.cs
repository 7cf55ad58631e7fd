/*
 * UI counterpart of BondDsp that shows a value or an equation in Text fields, which must be
 * assigned here. It animates an Image's fillAmount as a cover to hide or reveal itself. Mode rules
 * and the mode cycle match BondDsp, with equationMode in place of m_Eqt, and an ActionMgr runs the
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core;
using VALROVIA.Core.Math;
using Object = UnityEngine.Object;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class NumberBondDisplayerCanvas : NumberBondDisplayer
	{
		[SerializeField] Text m_TextValue;
		[SerializeField] Text m_TextEqt;

		string textValue = "";

		int currentMode = 1;
		[SerializeField] private bool equationMode;
		ActionMgr m_ActMgr = new ActionMgr();

		[SerializeField] Image cacheRenderer;
		/// <summary>
		/// Starts shown, so only the first Hide animates.
		/// </summary>
		bool m_IsOpen = true;

		public override string TextValue => textValue;

		private void Awake()
		{
			m_ActMgr.Start();
		}

		private void Update()
		{
			m_ActMgr.Update();
		}

		public override void SetMode(int _mode)
		{
			m_TextValue.gameObject.SetActive(!(_mode < 0 && equationMode));
			m_TextEqt.gameObject.SetActive(_mode < 0 && equationMode);

			currentMode = _mode;

			if (currentMode > 0)
			{
				Show();
			}
			else if (currentMode < 0)
			{
				if (equationMode)
				{
					Show();
				}
				else
				{
					// Without equationMode a negative mode falls back to hidden.
					currentMode = 0;
				}
			}
			if (currentMode == 0)
			{
				Hide();
			}
		}

		public override void Show()
		{
			if (!m_IsOpen)
			{
				m_IsOpen = true;
				m_ActMgr.Clear();
				m_ActMgr.Add(Show_LL(true));
			}
		}
		public override void Hide()
		{
			if (m_IsOpen)
			{
				m_IsOpen = false;
				m_ActMgr.Clear();
				m_ActMgr.Add(Show_LL(false));
			}
		}

		public override ActionBase Show_LL(bool _value)
		{
			ActionSerie actSrie = new ActionSerie();
			// Showing drains the cover's fill from 1 to 0 over one second, and hiding fills it
			// back from 0 to 1.
			float from = _value ? 1 : 0;
			float to = _value ? 0 : 1;
			float duration = 1;

			ActionInterpolate ActInt = new ActionInterpolate(Ease.CircIn, from, to, duration);

			ActInt.m_UpdateValue += (() => cacheRenderer.fillAmount = ActInt.GetValue());

			actSrie.AddAction(ActInt);
			return actSrie;
		}

		public override void SetEqt(string _eqt)
		{
			m_TextEqt.text = _eqt;
		}

		public override void SetValue(string _value)
		{
			textValue = _value;
			m_TextValue.text = textValue;
		}

		public override void SwitchMode()
		{
			if (currentMode > 0)
			{
				currentMode = -1;
				if (!equationMode)
				{
					currentMode = 0;
				}
			}
			else if (currentMode < 0)
			{
				currentMode = 0;
			}
			else
			{
				currentMode = 1;
			}
			SetMode(currentMode);
		}
	}
}
