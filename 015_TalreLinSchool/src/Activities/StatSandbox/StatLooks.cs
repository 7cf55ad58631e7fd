/*
 * Holds an inspector-set palette of edge colours and a neutral colour, handing colours out by
 * index with a range check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.StatSandbox
{
	public class StatLooks : MonoBehaviour
	{
		[SerializeField]
		private List<Color32> m_LEdgeColor = new List<Color32>();

		[SerializeField]
		private Color32 m_NeutralColor = Color.white;

		public int Count
		{
			get { return m_LEdgeColor.Count; }
		}

		public Color32 NeutralColor
		{
			get { return m_NeutralColor; }
		}

		public Color32 GetEdgeColor(int idx)
		{
			if (0 <= idx && idx < m_LEdgeColor.Count)
			{
				return m_LEdgeColor[idx];
			}

			throw new ArgumentOutOfRangeException("idx");
		}

		/// <summary>
		/// Label colours are the same as the edge colours and throw the same
		/// ArgumentOutOfRangeException outside 0 to Count - 1.
		/// </summary>
		public Color32 GetLabelColor(int idx)
		{
			return GetEdgeColor(idx);
		}
	}
}
