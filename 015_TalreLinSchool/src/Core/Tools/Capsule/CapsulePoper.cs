/*
 * Keeps exactly one capsule available under a renderer anchor. Awake passes the object to create
 * and the pop callbacks to a capsule placed in the scene. Update spawns a fresh capsule whenever
 * the current one is gone, which happens once a popped Capsule destroys itself.
 */
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Capsule
{
	public class CapsulePoper : MonoBehaviour
	{
		public Capsule m_CapsulePrefab;

		public GameObject m_ToCreate;

		public Capsule m_CurrentCap;

		public RendererAnchor m_RA;

		public Action<GameObject> m_OnPop;

		public EventGO m_EvtPop;

		[Inject]
		private IInstantiator instantiator;

		private void Awake()
		{
			if (m_CurrentCap != null)
			{
				m_CurrentCap.m_ToCreate = m_ToCreate;
				m_CurrentCap.m_OnPop = m_OnPop;
				m_CurrentCap.m_EvtPop = m_EvtPop;
			}
		}

		private void Update()
		{
			// Unity's null check is also true for a destroyed capsule, so a new one appears the
			// frame after the previous capsule destroys itself.
			if (m_CurrentCap == null)
			{
				Capsule capsule = instantiator.InstantiatePrefabForComponent<Capsule>(m_CapsulePrefab);
				capsule.m_ToCreate = m_ToCreate;
				capsule.transform.parent = m_RA.transform;
				capsule.transform.localPosition = Vector3.zero;
				capsule.transform.localScale = Vector3.one;
				capsule.m_OnPop = m_OnPop;
				capsule.m_EvtPop = m_EvtPop;
				// Recomputed after parenting and resetting the local transform, so the anchor lays
				// out the new capsule.
				m_RA.Compute();
				m_CurrentCap = capsule;
			}
		}
	}
}
