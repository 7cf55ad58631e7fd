/*
 * Lets the player drag one card onto another and checks whether the two match. While dragging,
 * trigger contacts with other CardSelectors are collected, and the candidate closest in x/y is
 * kept raised through Select. On release, a match destroys both cards with particles, a sound and
 * m_OnMatch. A mismatch plays another sound, animates the card back to its drag start and calls
 * m_OnDisMatch. m_IsUsedByPlayer marks a card that is being dragged or is still returning, so
 * other cards ignore it as a target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Card.Scripts
{
	public class CardComparer : Dragable
	{
		public CardBase m_Cd;

		private CardSelector m_OtherCard;

		/// <summary>
		/// Selector of this card itself; raised while dragged.
		/// </summary>
		public CardSelector m_CDSel;

		public GameObject m_Particle;

		private bool m_IsUsedByPlayer;

		public Action m_OnMatch;

		public Action m_OnDisMatch;

		[SerializeField]
		private BoxCollider m_BxCol;

		private List<CardSelector> m_LOther = new List<CardSelector>();

		/// <summary>
		/// Game objects of m_LOther, kept in step with it so OnTriggerStay can skip known contacts
		/// cheaply.
		/// </summary>
		private List<GameObject> m_LGo = new List<GameObject>();

		private ActionMgr m_ActMgr = new ActionMgr();

		private void Start()
		{
			m_ActMgr.Start();
			// Keeps the card's own collider and this drag collider from colliding with each other.
			Physics.IgnoreCollision(m_Cd.m_BxCol, m_BxCol);
		}

		public override void OnTouchDown()
		{
			// Clears the candidates of the previous drag before a new one starts.
			m_OtherCard = null;
			m_LOther.Clear();
			m_LGo.Clear();
			base.OnTouchDown();
			m_CDSel.Select();
			m_IsUsedByPlayer = true;
		}

		private void OnTriggerEnter(Collider _col)
		{
			if (IsDraged && GameObjectExtension.IsTypeOf<CardSelector>(_col.gameObject))
			{
				CardSelector selector = _col.gameObject.GetComponent<CardSelector>();
				// The collided object is expected to carry a CardComparer too; a card another drag
				// is using is skipped.
				if (!_col.gameObject.GetComponent<CardComparer>().m_IsUsedByPlayer)
				{
					AddOther(selector);
				}
			}
		}

		private void OnTriggerStay(Collider _col)
		{
			// Catches overlaps that already existed before the drag or were skipped at enter, once
			// the other card is free.
			if (IsDraged && !m_LGo.Contains(_col.gameObject) && GameObjectExtension.IsTypeOf<CardSelector>(_col.gameObject))
			{
				CardSelector selector = _col.gameObject.GetComponent<CardSelector>();
				if (!_col.gameObject.GetComponent<CardComparer>().m_IsUsedByPlayer)
				{
					AddOther(selector);
				}
			}
		}

		private void OnTriggerExit(Collider _col)
		{
			if (IsDraged && GameObjectExtension.IsTypeOf<CardSelector>(_col.gameObject))
			{
				CardSelector selector = _col.gameObject.GetComponent<CardSelector>();
				RemoveOther(selector);
			}
		}

		private void AddOther(CardSelector _cd)
		{
			if (m_LOther.Contains(_cd))
			{
				return;
			}
			// A new contact becomes the selected target only if no tracked candidate is strictly
			// closer.
			if (isTheNearest(_cd.m_Cd))
			{
				if (m_OtherCard != null)
				{
					m_OtherCard.DeSelect();
				}
				m_OtherCard = _cd;
				m_OtherCard.Select();
			}
			m_LOther.Add(_cd);
			m_LGo.Add(_cd.gameObject);
		}

		private void RemoveOther(CardSelector _cd)
		{
			if (!m_LOther.Contains(_cd))
			{
				return;
			}
			_cd.DeSelect();
			if (m_OtherCard != null && m_OtherCard == _cd)
			{
				_cd.DeSelect();
				m_OtherCard = null;
			}
			m_LOther.Remove(_cd);
			m_LGo.Remove(_cd.gameObject);
			// After a candidate leaves, the closest remaining one, if any, becomes the target.
			CardSelector nearest = GetNearest();
			if (nearest != null)
			{
				nearest.Select();
			}
			m_OtherCard = nearest;
		}

		private CardSelector GetNearest()
		{
			CardSelector nearest = null;
			// Candidates 1000 units or more away are never chosen.
			float minDistance = 1000f;
			ListExtension.Clean<CardSelector>(m_LOther);
			for (int i = 0; i < m_LOther.Count; i++)
			{
				// Vector2 distance ignores z, so a card lifted to z = -1 still compares by screen
				// position.
				float distance = Vector2.Distance(m_Cd.transform.position, m_LOther[i].m_Cd.transform.position);
				if (distance < minDistance)
				{
					minDistance = distance;
					nearest = m_LOther[i];
				}
			}
			return nearest;
		}

		private bool isTheNearest(CardBase _cd)
		{
			bool result = false;
			if (_cd != null)
			{
				ListExtension.Clean<CardSelector>(m_LOther);
				// Ties go to _cd: it stays the nearest unless another candidate is strictly
				// closer.
				float minDistance = Vector2.Distance(m_Cd.transform.position, _cd.transform.position);
				CardBase nearest = _cd;
				for (int i = 0; i < m_LOther.Count; i++)
				{
					float distance = Vector2.Distance(m_Cd.transform.position, m_LOther[i].m_Cd.transform.position);
					if (distance < minDistance)
					{
						minDistance = distance;
						nearest = m_LOther[i].m_Cd;
					}
				}
				result = nearest == _cd;
			}
			return result;
		}

		public override void OnTouchUp()
		{
			base.OnTouchUp();
			m_CDSel.DeSelect();
			if (m_OtherCard != null)
			{
				m_OtherCard.DeSelect();
			}
			// A release with no target only frees the card; a match leaves the flag set because
			// both cards are destroyed.
			if (m_OtherCard != null)
			{
				if (m_Cd.Compare(m_OtherCard.m_Cd))
				{
					Destroy(m_OtherCard.m_Cd.gameObject);
					Destroy(m_Cd.gameObject);
					// Destroy takes effect at the end of the frame, so the positions of both cards
					// can still be read here.
					Instantiate(m_Particle, m_Cd.transform.position, m_Particle.transform.rotation);
					Instantiate(m_Particle, m_OtherCard.m_Cd.transform.position, m_Particle.transform.rotation);
					SoundMgr.PlaySoundOnCam("Sounds/NaddN", 0.4f, false);
					if (m_OnMatch != null)
					{
						m_OnMatch();
					}
				}
				else
				{
					SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.4f, false);
					GoBack();
					if (m_OnDisMatch != null)
					{
						m_OnDisMatch();
					}
				}
			}
			else
			{
				m_IsUsedByPlayer = false;
			}
		}

		private void GoBack()
		{
			CardBase card = m_Cd;
			Vector3 from = m_Cd.transform.position;
			Vector3 to = m_StartPos;
			// Both ends are put at z = -1 so the card travels in front of others.
			from.z = to.z = -1f;
			// Duration is 0.1 s per unit of distance: a card 5 units away returns in 0.5 s.
			float duration = Vector3.Distance(from, to) * 0.1f;
			ActionInterpolateVec3 actInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadIn, from, to, duration, null);
			actInt.m_UpdateValue += () =>
			{
				m_Cd.transform.position = actInt.GetValue();
				if (card != null && card.GOAvoid != null)
				{
					card.GOAvoid.m_IsActive = false;
				}
			};
			ActionSerie serie = new ActionSerie();
			serie.AddAction(new Action(() =>
			{
				if (card != null && card.GOAvoid != null)
				{
					card.GOAvoid.m_IsActive = false;
				}
			}));
			serie.AddAction(actInt);
			serie.AddAction(new Action(() =>
			{
				m_IsUsedByPlayer = false;
				if (card != null && card.GOAvoid != null)
				{
					card.GOAvoid.m_IsActive = true;
				}
				// Local z goes back to 0 when the card lands, ending the lifted travel.
				Vector3 localPosition = card.transform.localPosition;
				localPosition.z = 0f;
				card.transform.localPosition = localPosition;
			}));
			m_ActMgr.Add(serie);
		}

		public override void ManualUpdate()
		{
			m_ActMgr.Update();
			base.ManualUpdate();
			// Distances change while the card moves, so the target is re-picked every frame during
			// a drag.
			if (IsDraged)
			{
				CardSelector nearest = GetNearest();
				if (nearest != null && m_OtherCard != nearest)
				{
					if (m_OtherCard != null)
					{
						m_OtherCard.DeSelect();
					}
					m_OtherCard = nearest;
					m_OtherCard.Select();
				}
			}
		}
	}
}
