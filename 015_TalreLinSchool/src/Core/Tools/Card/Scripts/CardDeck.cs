/*
 * Builds a layout of value cards. Compute destroys the previous cards, creates one CardVlb per
 * integer with a representation picked at random from m_LRep, lays the cards out in rows under
 * m_Root, and refreshes the renderer anchor. The other public methods act on the cards in
 * cardList: touch enabling, touch callbacks and lookup by value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Card.Scripts
{
	public class CardDeck : MonoBehaviour
	{
		[Inject]
		private TalreLin.School.Core.Valuables.Scripts.ValueableBk m_VlBk;

		[Inject]
		private IInstantiator instantiator;

		[SerializeField]
		private GameObject m_CardPrefab;

		public List<CardVlb> cardList = new List<CardVlb>();

		/// <summary>
		/// Names passed to ValueableBk.GetElement to choose a card's representation; one is picked
		/// at random per card, with repetition.
		/// </summary>
		public List<string> m_LRep = new List<string>();

		public GameObject m_Root;

		public float m_CardRot = 45f;

		public float m_CardSpace = 0.5f;

		public bool m_ShowCard = true;

		public Vector2 m_Increment = new Vector2(0.5f, 1.2f);

		public RendererAnchor m_RndAnch;

		public void Compute(List<int> _Lvalue)
		{
			Clear();
			for (int i = 0; i < _Lvalue.Count; i++)
			{
				CardVlb card = CreateCard(_Lvalue[i], GetSz(ref m_LRep, false));
				cardList.Add(card);
			}
			// Up to ten cards per row: 23 values give (23 + 9) / 10 = 3 rows.
			int nbRow = (_Lvalue.Count + 9) / 10;
			ComputeLPos(nbRow);
			m_RndAnch.Compute();
		}

		public void Clear()
		{
			for (int i = 0; i < cardList.Count; i++)
			{
				// Unity's bool check skips cards that are already destroyed.
				if (cardList[i])
				{
					Destroy(cardList[i].gameObject);
				}
			}
			cardList.Clear();
		}

		private CardVlb CreateCard(int _Value, string _rep = "Chiffres")
		{
			CardVlb card = instantiator.InstantiatePrefab(m_CardPrefab).GetComponent<CardVlb>();
			card.m_ObjToCreate = m_VlBk.GetElement(_rep);
			// The card value is set as a float with 1000 as maximum.
			card.Compute((float)_Value, 1000f);
			card.ShowCard(m_ShowCard);
			TextMesh textMesh = card.m_VlbCtn.Vlb.GetComponentInChildren<TextMesh>();
			if (textMesh != null)
			{
				textMesh.characterSize = 0.25f;
			}
			return card;
		}

		public void SetActive(bool _value)
		{
			ListExtension.Clean<CardVlb>(cardList);
			for (int i = 0; i < cardList.Count; i++)
			{
				cardList[i].m_Tch.enabled = _value;
			}
		}

		/// <summary>
		/// Only cards that exist now get the callback, so it must be registered again after each
		/// Compute.
		/// </summary>
		public void AddTouchMethod<T>(Action<T> _func) where T : Component
		{
			for (int i = 0; i < cardList.Count; i++)
			{
				cardList[i].m_Tch.AddTouchDown<T>(_func);
			}
		}

		private void ComputeLPos(int NbRow)
		{
			if (NbRow <= 0)
			{
				return;
			}
			int start = 0;
			// Cards are spread evenly over the rows by rounding up: 23 cards in 3 rows give (23 +
			// 2) / 3 = 8 per row, and the last row is trimmed to 7.
			int perRow = (cardList.Count + NbRow - 1) / NbRow;
			Bounds bounds = default(Bounds);
			for (int row = 0; row < NbRow; row++)
			{
				float width = 0f;
				if (start + perRow > cardList.Count)
				{
					perRow = cardList.Count - start;
				}
				for (int i = 0; i < perRow; i++)
				{
					Transform cardTransform = cardList[start + i].transform;
					cardTransform.parent = m_Root.transform;
					cardTransform.localScale = Vector3.one;
					bounds = GameObjectExtension.BoundsRender(cardTransform.gameObject, true, null);
					// Half a card width, converted to m_Root's local units, is added before and
					// after placing each card, so cards touch edge to edge with m_CardSpace
					// between them.
					width += bounds.size.x * 0.5f / m_Root.transform.lossyScale.x;
					cardTransform.localPosition = new Vector3(width, 0f, 0f);
					width += bounds.size.x * 0.5f / m_Root.transform.lossyScale.x;
					width += m_CardSpace;
				}
				for (int i = 0; i < perRow; i++)
				{
					// Shifts the row left by m_Increment.x of its total width (0.5 roughly centres
					// it) and down by row index times the height of the last card measured, then
					// gives each card a random tilt within ±m_CardRot degrees.
					cardList[start + i].transform.localPosition += new Vector3(-width * m_Increment.x, -row * bounds.size.y * m_Increment.y, 0f);
					AppUtils.SetZRot(cardList[start + i].gameObject, UnityEngine.Random.Range(-m_CardRot, m_CardRot), true);
				}
				start += perRow;
			}
		}

		/// <summary>
		/// Returns a random entry and removes it only when _remove is set.
		/// </summary>
		private string GetSz(ref List<string> _lSz, bool _remove = false)
		{
			int index = UnityEngine.Random.Range(0, _lSz.Count);
			string result = _lSz[index];
			if (_remove)
			{
				_lSz.RemoveAt(index);
			}
			return result;
		}

		/// <summary>
		/// Returns the first card whose value equals Value exactly, or null.
		/// </summary>
		public CardVlb GetCardWithValue(int Value)
		{
			for (int i = 0; i < cardList.Count; i++)
			{
				if (cardList[i].Value == Value)
				{
					return cardList[i];
				}
			}
			return null;
		}
	}
}
