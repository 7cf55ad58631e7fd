/*
 * Card whose face shows a value built by ValuableContainer from a number or an equation string.
 * Each Compute clears m_Root, lets the container create the visual, parents it under the card,
 * removes its colliders and moves the touch handler to the new visual. The stored value comes from
 * the number itself or from what the container computed for the equation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Card.Scripts
{
	public class CardVlb : CardBase, TalreLin.School.Core.Valuables.Scripts.IValuable, IUnitable, ITaggeable
	{
		private TalreLin.School.Core.Valuables.Scripts.ValuableBase m_Valuable;

		public TalreLin.School.Core.Valuables.Scripts.ValuableContainer m_VlbCtn;

		private float m_Value;

		protected int decimalPrecision;

		public int DecimalPrecision
		{
			get { return decimalPrecision; }
			set
			{
				decimalPrecision = value;
				m_VlbCtn.DecimalPrecision = decimalPrecision;
			}
		}

		public virtual float Value
		{
			get { return m_Value; }
		}

		public virtual int IntValue
		{
			// Truncates toward zero: 3.7 gives 3 and -3.7 gives -3.
			get { return (int)m_Value; }
		}

		public void SetValue(float _value, float _valueMax = 1000f)
		{
			Compute(_value, _valueMax);
		}

		public void Compute(string _eqt, float _maxValue = 1000f)
		{
			if (m_Root == null)
			{
				return;
			}
			// Casting to object makes this a reference check, so the handler of a destroyed visual
			// is still removed.
			if (m_Tch != null && (object)m_Valuable != null)
			{
				m_Tch.m_TouchDown -= m_Valuable.m_OnClicked;
			}
			GameObjectExtension.ClearAllChild(m_Root);
			m_VlbCtn.SetToCreatePrefab(m_ObjToCreate);
			m_VlbCtn.SetEquation(_eqt, _maxValue);
			// For an equation the value is whatever the container computed, not parsed here.
			m_Value = m_VlbCtn.Value;
			m_Valuable = m_VlbCtn.Vlb;
			m_Valuable.transform.parent = m_Root.transform;
			GameObjectExtension.DestroyAll<BoxCollider>(m_Valuable.gameObject, true);
			if (m_Tch != null && m_Valuable.m_OnClicked != null)
			{
				m_Tch.m_TouchDown += m_Valuable.m_OnClicked;
			}
		}

		public void Compute(float _N, float _maxValue = 1000f)
		{
			if (m_Root == null)
			{
				return;
			}
			// The number is stored as given, before and regardless of what the container shows.
			m_Value = _N;
			if (m_Tch != null && (object)m_Valuable != null)
			{
				m_Tch.m_TouchDown -= m_Valuable.m_OnClicked;
			}
			GameObjectExtension.ClearAllChild(m_Root);
			m_VlbCtn.SetToCreatePrefab(m_ObjToCreate);
			m_VlbCtn.SetValue(_N, _maxValue);
			m_Valuable = m_VlbCtn.Vlb;
			m_Valuable.transform.parent = m_Root.transform;
			GameObjectExtension.DestroyAll<BoxCollider>(m_Valuable.gameObject, true);
			if (m_Tch != null && m_Valuable.m_OnClicked != null)
			{
				m_Tch.m_TouchDown += m_Valuable.m_OnClicked;
			}
		}

		public string GetUnit()
		{
			return m_VlbCtn.GetUnit();
		}

		public override List<string> GetLTags()
		{
			// A new list each call, empty until a visual has been built.
			List<string> result = new List<string>();
			if (m_Valuable != null)
			{
				result.AddRange(m_Valuable.GetLTags());
			}
			return result;
		}

		/// <summary>
		/// Reads the container's current visual, which may differ from m_Valuable if the container
		/// was changed directly.
		/// </summary>
		public TalreLin.School.Core.Valuables.Scripts.ValuableBase GetVlb()
		{
			return m_VlbCtn.Vlb;
		}
	}
}
