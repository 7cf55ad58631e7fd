/*
 * Lets an object be claimed by the nearest NumsEater registered with it, re-evaluated every frame.
 * Refresh tells a newly nearest eater to ForceEat it and the other registered eaters to
 * DisableEatble it; Eated flags the object and destroys it.
 */
using System.Collections.Generic;
using TalreLin.School.Core;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
	public class NumsEateable : MonoBehaviour
	{
		private bool m_HasBeenEated;

		public bool HasBeenEated
		{
			get
			{
				return m_HasBeenEated;
			}
		}

		public virtual void Eated()
		{
			m_HasBeenEated = true;
			Destroy(gameObject);
		}

		public List<NumsEater> m_LEater = new List<NumsEater>();

		public NumsEater m_NearestEater;


		/// <summary>
		/// Registering the same eater twice keeps one entry.
		/// </summary>
		public void RegisterEater(NumsEater _eater)
		{
			m_LEater.Clean();
			if (!m_LEater.Contains(_eater))
			{
				m_LEater.Add(_eater);
			}
		}

		public void UnRegisterEater(NumsEater _eater)
		{
			m_LEater.Clean();
			if (m_LEater.Contains(_eater))
			{
				m_LEater.Remove(_eater);
			}
		}

		private void Update()
		{
			Refresh();
		}

		private void Refresh()
		{
			NumsEater n = GetNearest();
			// ForceEat is sent only when the nearest eater changes, while the others get
			// DisableEatble every frame; with no nearest eater none are disabled.
			if (n != m_NearestEater)
			{
				if (m_NearestEater != null)
				{
					m_NearestEater.DisableEatble(this);
				}
				m_NearestEater = n;
				if (m_NearestEater != null)
				{
					m_NearestEater.ForceEat(this);
				}
			}
			m_LEater.Clean();
			for (int i = 0; i < m_LEater.Count; i++)
			{
				if (m_NearestEater != null && m_LEater[i] != m_NearestEater)
				{
					m_LEater[i].DisableEatble(this);
				}

			}
		}

		private NumsEater GetNearest()
		{
			NumsEater n = null;
			float dist = Mathf.Infinity;
			m_LEater.Clean();
			for (int i = 0; i < m_LEater.Count; i++)
			{
				var num =  m_LEater[i].Num;
				var p = num.transform.position;
				// Distance is taken to a point IntValue - 0.5 above the eater's Num, e.g. y + 3.5
				// for a value of 4.
				p.y += num.IntValue - 0.5f;
				float d = Vector3.Distance(p, this.transform.position);
				if (d < dist)
				{
					dist = d;
					n = m_LEater[i];
				}
			}
            return n;
		}
	}
}
