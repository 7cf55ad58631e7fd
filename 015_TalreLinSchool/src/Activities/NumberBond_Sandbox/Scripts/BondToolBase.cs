/*
 * Holds a number bond's top value and the text meshes for its top, left and right labels. SetValue
 * fires m_OnValueSet before any state changes, then stores and shows the value, then fires
 * m_OnNewBond. Reset puts the labels back to their empty look and destroys the plus object if one
 * was made. SetSubValue and ComputePlus do nothing here and are left for subclasses to override.
 */
using TalreLin.School.Utilities;
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NumberBond_Sandbox.Scripts
{
	public class BondToolBase : MonoBehaviour
	{
		[Inject]
		protected IInstantiator instantiator;

		[Inject]
		protected IColorBundle colorBundle;

		[SerializeField]
		protected TextMesh m_TextUp;

		[SerializeField]
		protected TextMesh m_TextLeft;

		[SerializeField]
		protected TextMesh m_TextRight;

		protected int m_CurrentValue;

		protected int m_ValueLeft;

		protected int m_ValueRight;

		public Action m_OnNewBond;

		public Action m_OnValueSet;

		protected bool m_IsFilled;

		public GameObject m_PrefabPlus;

		protected GameObject m_PlusGo;

		public bool m_DisplayPlus;

		#region Getters & Setters

		public TextMesh TextUp
		{
			get { return m_TextUp; }
		}

		public TextMesh TextLeft
		{
			get { return m_TextLeft; }
		}

		public TextMesh TextRight
		{
			get { return m_TextRight; }
		}

		public int CurrentValue
		{
			get { return m_CurrentValue; }
		}

		public int ValueLeft
		{
			get { return m_ValueLeft; }
		}
		public int ValueRight
		{
			get { return m_ValueRight; }
		}

		#endregion Getters & Setters

		public virtual void SetValue(int _value)
		{
			// m_OnValueSet runs before m_IsFilled and m_CurrentValue change, so its listeners
			// still see the previous value.
			if (m_OnValueSet != null)
			{
				m_OnValueSet.Invoke();
			}
			
			m_IsFilled = true;
			m_CurrentValue = _value;
			m_TextUp.text = m_CurrentValue.ToString();
			// The colour is looked up by the value's text, so a value of 7 uses the key "7".
			m_TextUp.color = colorBundle.GetColor(m_CurrentValue.ToString(), Color.black);

			if (m_OnNewBond != null)
			{
				m_OnNewBond.Invoke();
			}
		}

		public virtual void SetSubValue(int _valueLeft)
		{ }

		public virtual void ComputePlus()
		{ }

		public virtual void Reset()
		{
			m_CurrentValue = 0;
			// "?" marks the top as unknown until SetValue runs again.
			m_TextUp.text = "?";
			m_TextUp.color = Color.black;
			m_TextLeft.text = "";
			m_TextRight.text = "";
			m_TextRight.transform.localPosition = Vector3.zero;
			m_TextLeft.transform.localPosition = Vector3.zero;

			if (m_PlusGo != null)
			{
				Destroy(m_PlusGo);
			}

			// Cleared last, so a subclass can check m_IsFilled to accept a new value only after a
			// reset.
			m_IsFilled = false;
		}
	}
}
