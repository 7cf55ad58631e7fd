/*
 * Fits a box collider to the combined bounds of a list of renderers and then scales its size by
 * m_Fct on each axis. It refits once at start, and every frame when m_AtRunTime is set.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin;

namespace TalreLin.School.Core.Tools.OldScanner
{
	public class BoxFit : MonoBehaviour 
	{
		public BoxCollider				m_Collider;
		public bool 					m_AtRunTime;

		public List<GameObject>			m_LRnd = new List<GameObject>();

		public Vector3					m_Fct = Vector3.one;

		// Use this for initialization
		void Start () 
		{
			Compute();
		}
		
		// Update is called once per frame
		void Update () 
		{
			if(m_AtRunTime)
				Compute();
		}

		public void Compute()
		{
			m_Collider.FitWithRenderer(m_LRnd);
			// The scale is applied after the fit, so m_Fct (1, 1, 2) doubles only the depth of the
			// fitted box.
			m_Collider.size = new Vector3(m_Collider.size.x * m_Fct.x,m_Collider.size.y * m_Fct.y,m_Collider.size.z * m_Fct.z);
		}
	}
}
