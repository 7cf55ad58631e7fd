/*
 * Turns a draggable capsule into a spawned object: when a drag on the capsule's touchable ends, it
 * plays an optional explosion and sound, removes the capsule's touchable and renderer, and grows
 * the object to create out of the capsule. The capsule's own ActionMgr, ticked in Update, runs the
 * grow animation. When that animation ends, the capsule reports the new object through m_OnPop and
 * m_EvtPop and then destroys itself.
 */
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Capsule
{
	public class Capsule : MonoBehaviour
	{
		/// <summary>
		/// Must be injected (for example by the instantiator in CapsulePoper) before Explose runs,
		/// because every spawn goes through it.
		/// </summary>
		[Inject]
		private IInstantiator instantiator;

		public GameObject m_ToCreate;

		[SerializeField]
		private GameObject m_Rnd;

		[SerializeField]
		private Touchable m_Tch;

		[SerializeField]
		private GameObject m_Explo;

		[SerializeField]
		private AudioClip m_Sound;

		public Action<GameObject> m_OnPop;

		public EventGO m_EvtPop;

		/// <summary>
		/// World z given to the spawned object; its x and y come from the capsule.
		/// </summary>
		public float m_ZPos;

		private ActionMgr m_ActMgr = new ActionMgr();

		private void Awake()
		{
			// Explose runs on drag end only; this subscription is the capsule's only trigger.
			m_Tch.m_DraggedEnd += Explose;
			m_ActMgr.Start();
		}

		private void Update()
		{
			m_ActMgr.Update();
		}

		private void Explose()
		{
			if (m_Explo != null)
			{
				GameObject explosion = instantiator.InstantiatePrefab(m_Explo);
				explosion.transform.position = transform.position;
				explosion.transform.rotation = m_Explo.transform.rotation;
			}
			if (m_ToCreate != null)
			{
				GameObject created = instantiator.InstantiatePrefab(m_ToCreate);
				Vector3 position = transform.position;
				position.z = m_ZPos;
				created.transform.position = position;
				created.transform.rotation = Quaternion.identity;
				// The prefab's own scale is the end of the grow animation, so a prefab scaled
				// (2,2,2) ends at (2,2,2).
				Vector3 targetScale = created.transform.localScale;
				// Zeroed so the object is invisible until the first interpolation step, which
				// starts from (0.01, 0.01, 1) and eases to the prefab scale over 0.3 s.
				created.transform.localScale = Vector3.zero;
				ActionSerie serie = new ActionSerie();
				ActionInterpolateVec3 actInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, new Vector3(0.01f, 0.01f, 1f), targetScale, 0.3f, null);
				actInt.m_UpdateValue += () =>
				{
					created.transform.localScale = actInt.GetValue();
				};
				serie.AddAction(actInt);
				serie.AddAction(new Action(() =>
				{
					if (m_OnPop != null)
					{
						m_OnPop(created);
					}
					if (m_EvtPop != null)
					{
						m_EvtPop.Invoke(created);
					}
					// The capsule GameObject is kept alive until here so that Update keeps ticking
					// the series; without m_ToCreate this step never runs and the capsule object
					// stays.
					Destroy(gameObject);
				}));
				m_ActMgr.Add(serie);
			}
			if (m_Sound != null)
			{
				SoundMgr.PlaySoundOnCam(m_Sound, 0.5f, false);
			}
			// Removing the touchable stops further drags, and removing the renderer hides the
			// capsule at once, while the GameObject lives on for the animation.
			Destroy(m_Tch);
			Destroy(m_Rnd);
		}
	}
}
