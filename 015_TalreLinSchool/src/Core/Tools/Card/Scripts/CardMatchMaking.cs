/*
 * Card for match-making activities whose face is a ValuableMatchMaking built through the
 * container, either from a card's text or texture or from a single tag. Each Compute rebuilds the
 * face under m_Root and moves the touch handler from the old visual to the new one. Compare pairs
 * only cards of different kinds, text with image, matching on value or, when tags are used,
 * through the base comparison.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.MatchMaking_Quiz.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Card.Scripts
{
	public class CardMatchMaking : CardBase
	{
		private TalreLin.School.Core.Valuables.Scripts.ValuableMatchMaking valuable;

		public TalreLin.School.Core.Valuables.Scripts.ValuableContainer container;

		public Texture2D texture;

		private bool isTextCard;

		private bool useTags;

		private string value;

		private List<string> tags = new List<string>();

		public void Compute(MatchMakingCard card, bool isTextCard, bool useTags)
		{
			if (m_Root == null)
			{
				return;
			}
			// ReferenceEquals checks the reference itself, so the handler is also removed when the
			// old visual is already destroyed.
			if (m_Tch != null && !ReferenceEquals(valuable, null) && valuable.m_OnClicked != null)
			{
				m_Tch.m_TouchDown -= valuable.m_OnClicked;
			}
			GameObjectExtension.ClearAllChild(m_Root);
			this.isTextCard = isTextCard;
			this.useTags = useTags;
			value = card.value;
			// Tags from earlier calls are cleared before the new card's tags are added.
			tags.Clear();
			tags.AddRange(card.tags.Select(tag => tag.tagValue));
			container.SetToCreatePrefab(m_ObjToCreate);
			container.SetValue(1f, 1f);
			valuable = (TalreLin.School.Core.Valuables.Scripts.ValuableMatchMaking)container.Vlb;
			if (isTextCard)
			{
				// A translation key, when present, wins over the raw value.
				string text = string.IsNullOrEmpty(card.translationKey) ? card.value : TalreLin.AccountServices.Localization.LegacyLocalizationManager.Get(card.translationKey);
				valuable.Compute(text);
			}
			else
			{
				valuable.Compute(card.texture);
			}
			valuable.transform.parent = m_Root.transform;
			// The face's own colliders are removed so touches reach the card's collider.
			GameObjectExtension.DestroyAll<BoxCollider>(valuable.gameObject, true);
			if (m_Tch != null && valuable.m_OnClicked != null)
			{
				// The previous visual's touch handler is removed above, so only the current one
				// fires.
				m_Tch.m_TouchDown += valuable.m_OnClicked;
			}
		}

		/// <summary>
		/// Builds a text card showing a single tag, so Compare always goes through the base tag
		/// comparison.
		/// </summary>
		public void Compute(MatchMakingCard.Tag tag)
		{
			if (m_Root == null)
			{
				return;
			}
			if (m_Tch != null && !ReferenceEquals(valuable, null) && valuable.m_OnClicked != null)
			{
				m_Tch.m_TouchDown -= valuable.m_OnClicked;
			}
			GameObjectExtension.ClearAllChild(m_Root);
			isTextCard = true;
			useTags = true;
			tags.Clear();
			tags.Add(tag.tagValue);
			container.SetToCreatePrefab(m_ObjToCreate);
			container.SetValue(1f, 1f);
			valuable = (TalreLin.School.Core.Valuables.Scripts.ValuableMatchMaking)container.Vlb;
			string text = string.IsNullOrEmpty(tag.tagTranslationKey) ? tag.tagValue : TalreLin.AccountServices.Localization.LegacyLocalizationManager.Get(tag.tagTranslationKey);
			valuable.Compute(text);
			valuable.transform.parent = m_Root.transform;
			GameObjectExtension.DestroyAll<BoxCollider>(valuable.gameObject, true);
			if (m_Tch != null && valuable.m_OnClicked != null)
			{
				m_Tch.m_TouchDown += valuable.m_OnClicked;
			}
		}

		public override List<string> GetLTags()
		{
			// Returns the live list; changes by callers change this card's tags.
			return tags;
		}

		public override bool Compare(CardBase other)
		{
			CardMatchMaking otherCard = other as CardMatchMaking;
			// Two text cards or two image cards never match.
			if (otherCard != null && isTextCard == otherCard.isTextCard)
			{
				return false;
			}
			if (!useTags)
			{
				// Without tags, a text card "cat" matches an image card whose value is "cat"; a
				// card of another type never matches.
				return otherCard != null && value == otherCard.value;
			}
			return base.Compare(other);
		}
	}
}
