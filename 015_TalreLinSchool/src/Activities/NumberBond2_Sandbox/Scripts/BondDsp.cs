/*
 * Shows one bond value either as a number or as an equation, through TextMesh and TextMeshPro
 * fields that may each be left unassigned. It fades a renderer's _Alpha material float to show or
 * hide itself. SetMode picks the visible text and the fade direction, and SwitchMode cycles the
 * mode. An ActionMgr started in Awake and ticked in Update runs the fades.
 */
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class BondDsp : NumberBondDisplayer
	{
		string textValue = "";

		[SerializeField] TextMesh m_TextValue;
		[SerializeField] TextMesh m_TextEqt;

		[SerializeField] TMPro.TextMeshPro m_TextProValue;
		[SerializeField] TMPro.TextMeshPro m_TextProEqt;

		/// <summary>
		/// Positive shows the value, negative shows the equation when m_Eqt is set, and zero hides
		/// the displayer.
		/// </summary>
		int m_CurrentMode = 1;
		public bool m_Eqt = false;
		ActionMgr m_ActMgr = new ActionMgr();

		[SerializeField] Renderer m_Rnd;
		/// <summary>
		/// Starts true, so a first Show does nothing and only Hide triggers a fade.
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
			bool showEqt = _mode < 0 && m_Eqt;
			if(m_TextValue != null) m_TextValue.gameObject.SetActive(!showEqt);
			if(m_TextProValue != null) m_TextProValue.gameObject.SetActive(!showEqt);

			if(m_TextEqt!= null)m_TextEqt.gameObject.SetActive(showEqt);
			if(m_TextProEqt!= null)m_TextProEqt.gameObject.SetActive(showEqt);

			m_CurrentMode = _mode;

			if (m_CurrentMode > 0)
			{
				Show();
			}
			else if (m_CurrentMode < 0)
			{
				if (m_Eqt)
				{
					Show();
				}
				else
				{
					// A negative mode without m_Eqt falls back to 0 and hides, with the value text
					// left active because showEqt was false.
					m_CurrentMode = 0;
				}
			}
			if(m_CurrentMode == 0)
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
			// Showing fades _Alpha from 0 to 1 over one second, and hiding fades it from 1 to 0.
			float from = !_value ? 1 : 0;
			float to = _value ? 1 : 0;
			float duration = 1;

			ActionInterpolate ActInt = new ActionInterpolate(Ease.CircIn, from, to, duration);

			ActInt.m_UpdateValue += () => { m_Rnd.GetMat().SetFloat("_Alpha", ActInt.GetValue()); };

			actSrie.AddAction(ActInt);
			return actSrie;

		}

		public override void SetEqt(string _eqt)
		{
			if (m_TextEqt != null)
			{
				m_TextEqt.text = _eqt;
			}
			if (m_TextProEqt != null)
			{
				m_TextProEqt.text = _eqt;
			}
		}

		public override void SetValue(string _value)
		{
			textValue = _value;
			if (m_TextValue != null)
			{
				m_TextValue.text = textValue;
			}
			if (m_TextProValue != null)
			{
				m_TextProValue.text = textValue;
			}
		}

		public override void SwitchMode()
		{
			// With m_Eqt the cycle is 1 → -1 → 0 → 1; without it the cycle is 1 → 0 → 1.
			if (m_CurrentMode > 0)
			{
				m_CurrentMode = -1;
				if (!m_Eqt)
				{
					m_CurrentMode = 0;
				}
			}
			else if (m_CurrentMode < 0)
			{
				m_CurrentMode = 0;
			}
			else
			{
				m_CurrentMode = 1;
			}
			SetMode(m_CurrentMode);
		}
	}
}
