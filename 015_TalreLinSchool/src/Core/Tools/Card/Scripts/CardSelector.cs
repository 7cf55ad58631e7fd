/*
 * Raises a card and enlarges its shadow when selected, and lowers both back when deselected. Each
 * call clears pending animations first, so the latest Select or DeSelect wins. While raised, the
 * card's GOAvoid is turned off. Update keeps the shadow 0.25 units below the card in world space.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Card.Scripts
{
	public class CardSelector : MonoBehaviour
	{
		public CardBase m_Cd;

		public GameObject m_Shadow;

		private bool m_IsSelected;

		private ActionMgr m_ActMgr = new ActionMgr();

		/// <summary>
		/// Rest scale; stays Vector3.one unless Init reads the card's scale after it is set.
		/// </summary>
		private Vector3 m_StartScl = Vector3.one;

		public bool IsSelected
		{
			get { return m_IsSelected; }
		}

		private void Awake()
		{
			m_ActMgr.Start();
		}

		public void Init()
		{
			m_StartScl = m_Cd.transform.localScale;
		}

		private void Update()
		{
			m_ActMgr.Update();
			m_Shadow.transform.localPosition = Vector3.zero;
			m_Shadow.transform.position += new Vector3(0f, -0.25f, 0f);
		}

		private ActionBase MoveCard_LL(CardBase _cd, Vector3 _scl, float _Shadow)
		{
			ActionParallel parallel = new ActionParallel();
			Vector3 from = m_Cd.transform.localScale;
			Vector3 to = _scl;
			// Duration scales with the size change: from scale 1 to 1.5 on all axes the distance
			// is about 0.87, giving about 0.35 s.
			float duration = Vector3.Distance(from, to) * 0.4f;
			ActionInterpolateVec3 actInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadIn, from, to, duration, null);
			actInt.m_UpdateValue += () =>
			{
				m_Cd.transform.localScale = actInt.GetValue();
			};
			ActionInterpolate actIntShadow = new ActionInterpolate(VALROVIA.Core.Math.Ease.QuadIn, m_Shadow.transform.localScale.x, _Shadow, duration, null);
			actIntShadow.m_UpdateValue += () =>
			{
				m_Shadow.transform.localScale = Vector3.one * actIntShadow.GetValue();
			};
			parallel.AddAction(actInt);
			parallel.AddAction(actIntShadow);
			return parallel;
		}

		private ActionBase UpCard(CardBase _cd)
		{
			return MoveCard_LL(_cd, m_StartScl * 1.5f, 1.5f);
		}

		private ActionBase DownCard(CardBase _cd)
		{
			return MoveCard_LL(_cd, m_StartScl, 1f);
		}

		public void Select()
		{
			m_ActMgr.Clear();
			ActionSerie serie = new ActionSerie();
			serie.AddAction(new Action(() =>
			{
				// Marked selected and avoidance turned off before the raise animation, whereas
				// DeSelect restores both only after lowering.
				m_IsSelected = true;
				if (m_Cd.GOAvoid != null)
				{
					m_Cd.GOAvoid.m_IsActive = false;
				}
			}));
			serie.AddAction(UpCard(m_Cd));
			m_ActMgr.Add(serie);
		}

		public void DeSelect()
		{
			m_ActMgr.Clear();
			ActionSerie serie = new ActionSerie();
			serie.AddAction(DownCard(m_Cd));
			serie.AddAction(new Action(() =>
			{
				m_IsSelected = false;
				if (m_Cd.GOAvoid != null)
				{
					m_Cd.GOAvoid.m_IsActive = true;
				}
			}));
			m_ActMgr.Add(serie);
		}
	}
}
