/*
 * Lays out a row of card views under cardContainer and, while a card is dragged, opens up to two
 * empty slots from slotContainer inside that row to show where it could land. Update resizes the
 * deck rect from padding, element size and element count every frame, and reruns UpdateLayout
 * whenever size, spacing, card count, slot indices or layout mode differ from their cached values.
 * UpdateLayout places or eases every card and open slot to evenly spaced positions centred on the
 * deck. Collapse shrinks elements to zero so all stack at the centre, and Expand restores the
 * remembered size. Drag events from member cards are re-raised through the deck's own events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.Entities.Attributes;
using TalreLin.School.Utilities;
using UnityEngine;
using Zenject;
using UnityEngine.Events;
using VALROVIA.Core.Math;
using Ease = VALROVIA.Core.Math.Ease;
using Object = UnityEngine.Object;

namespace TalreLin.School.Activities.CardLine.Card.View.Deck
{
	public class CardDeck : MonoBehaviour
	{
		public delegate void CardDeckEvent(CardView card);

		// EVENTS:

		public event CardDeckEvent onCardBeginDrag;

		public event CardDeckEvent onCardDrag;

		public event CardDeckEvent onCardEndDrag;

		[Serializable]
		public class Settings
		{
			public AudioClip audioCollapse;
			public AudioClip audioExpand;
			public AudioClip audioRightCard;
		}

		[Header("Dependencies")]
		[SerializeField]
		private RectTransform cardContainer;

		[SerializeField]
		private RectTransform slotContainer;

		[SerializeField]
		private CardSlot cardSlot1;

		[SerializeField]
		private CardSlot cardSlot2;

		/// <summary>
		/// With no binding the inspector value is kept; the clips are read when collapsing,
		/// expanding and animating success.
		/// </summary>
		[SerializeField]
		[InjectOptional]
		private Settings settings;

		[Header("Display")]
		[SerializeField]
		private bool showBack;

		[SerializeField]
		private bool showVerification;

		[Header("Interaction")]
		[SerializeField]
		private bool interactable = true;

		[SerializeField]
		private float easingDuration = 0.4f;

		// State

		[SerializeField]
		[ReadOnlyInInspector]
		private int slotIndex1 = -1;

		[SerializeField]
		[ReadOnlyInInspector]
		private int slotIndex2 = -1;

		[Header("Layout")]
		[SerializeField]
		[ReadOnlyInInspector]
		[Tooltip("Only horizontal is functional for now")]
		private LayoutMode layoutMode;

		/// <summary>
		/// Element size plus spacing gives the step between element centres; zero means collapsed,
		/// and the size to restore lives in elementSizeExpanded.
		/// </summary>
		[SerializeField]
		private Vector2 elementSize;

		[SerializeField]
		private Vector2 spacing;

		[SerializeField]
		private RectOffset padding;

		[SerializeField]
		private bool easing;

		[SerializeField]
		private Ease easingFunction;

		// Cache

		private Vector2 elementSizeCache = Vector2.zero;
		/// <summary>
		/// These and elementSizeCache hold the values the last layout ran with; Update compares
		/// against them to decide whether to lay out again.
		/// </summary>
		private Vector2 spacingCache;
		private int slotIndex1Cache;
		private int slotIndex2Cache;
		private LayoutMode layoutModeCache = LayoutMode.Horizontal;
		/// <summary>
		/// Working value of the position calculation only; each call overwrites it.
		/// </summary>
		private Vector2 origin;

		private RectTransform RectTransform => transform as RectTransform;

		/// <summary>
		/// Inspector toggles: Update runs Collapse or Expand once and clears the flag.
		/// </summary>
		[Header("Debug")]

		[SerializeField]
		private bool collapse;

		[SerializeField]
		private bool expand;

		/// <summary>
		/// Update refreshes this whenever elementSize differs from its cache; Collapse refreshes
		/// the cache inside UpdateLayout, so the zero size never overwrites this value.
		/// </summary>
		[SerializeField]
		[ReadOnlyInInspector]
		private Vector2 elementSizeExpanded;

		[SerializeField]
		[ReadOnlyInInspector]
		private int cardCountCache;

		public bool Interactable
		{
			get => interactable;
			set
			{
				// Cards are updated only on a real change, unlike ShowBack and ShowVerification,
				// which push to every card on each set.
				bool changed = interactable != value;
				interactable = value;
				if (changed)
				{
					foreach (CardView card in Cards)
					{
						card.Interactable = interactable;
					}
				}
			}
		}

		public bool ShowBack
		{
			get => showBack;
			set
			{
				showBack = value;
				foreach (CardView card in Cards)
				{
					card.ShowBack = showBack;
				}
			}
		}

		public bool ShowVerification
		{
			get => showVerification;
			set
			{
				showVerification = value;
				foreach (CardView card in Cards)
				{
					card.ShowVerification = showVerification;
				}
			}
		}

		/// <summary>
		/// Counts every child of cardContainer, so only cards should be parented there; slots live
		/// in slotContainer.
		/// </summary>
		public int CardCount => cardContainer.childCount;

		/// <summary>
		/// For example, 3 cards with one open slot give 4 elements.
		/// </summary>
		public int ElementCount => CardCount + (slotIndex1 < 0 ? 0 : 1) + (slotIndex2 < 0 ? 0 : 1);

		public IEnumerable<CardView> Cards
		{
			get
			{
				foreach (Transform child in cardContainer)
				{
					// A child without a CardView yields null here.
					yield return child.GetComponent<CardView>();
				}
			}
		}

		private bool Different(Vector3 v1, Vector3 v2)
		{
			// Exact component comparison; Vector2 arguments widen with z set to 0.
			return v1.x != v2.x || v1.y != v2.y || v1.z != v2.z;
		}

		private void Start()
		{
			// Hiding slots first resets both slot indices, so the first layout counts cards only.
			HideSlots();
			UpdateLayout();
			UpdateExpandedElementSize();
			foreach (CardView card in Cards)
			{
				SetUpCardInteraction(card);
			}
		}
		private void Update()
		{
			if (layoutMode == LayoutMode.Horizontal)
			{
				// Width is padding plus one element size per element; spacing is not included.
				// With 10 padding each side, width 100 and 4 elements the deck is 420 wide.
				RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, padding.left + elementSize.x * ElementCount + padding.right);
				RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, padding.bottom + elementSize.y + padding.top);
			}
			else
			{
				RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, padding.left + elementSize.x + padding.right);
				RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, padding.bottom + elementSize.y * ElementCount + padding.top);
			}
			
			if (collapse)
			{
				collapse = false;
				Collapse();
			}

			if (expand)
			{
				expand = false;
				Expand();
			}

			// Runs before the layout check below, while the cache still holds the old size.
			if (Different(elementSize, elementSizeCache))
			{
				UpdateExpandedElementSize();
			}

			if (Different(elementSize, elementSizeCache) || Different(spacing, spacingCache) || CardCount != cardCountCache || slotIndex1Cache != slotIndex1 || slotIndex2Cache != slotIndex2 || layoutModeCache != layoutMode)
			{
				UpdateLayout();
			}

			// Refreshed every frame so a change triggers exactly one relayout.
			UpdateLayoutCacheValues();
		}
		public void UpdateLayout()
		{
			// Stops every coroutine started on this deck, including earlier moves, so each element
			// eases only toward its newest target.
			StopAllCoroutines();
			// cardIndex counts cards placed and slot counts slots placed. Open slots take
			// slotContainer children in row order, whatever their slot index.
			for (int index = 0, cardIndex = 0, slot = 0; index < ElementCount; index++)
			{
				bool isSlot = slotIndex1 == index || slotIndex2 == index;
				// Slots move in a fifth of the card easing time.
				float duration = isSlot ? easingDuration * 0.2f : easingDuration;
				Transform target = isSlot ? slotContainer.GetChild(slot) : cardContainer.GetChild(cardIndex);
				// A slot still at x 0, where HideSlots leaves it, jumps straight into place
				// instead of sliding out from the centre.
				if (!easing || (isSlot && target.localPosition.x == 0))
				{
					target.localPosition = GetElememtLocalPositionAt(index);
				}
				else
				{
					StartCoroutine(AnimationUtils.Move(target, target.localPosition, GetElememtLocalPositionAt(index), duration, easingFunction, easingFunction));
				}
				cardIndex += isSlot ? 0 : 1;
				slot += isSlot ? 1 : 0;
			}
			// Records the values this layout used so Update does not repeat it next frame.
			UpdateLayoutCacheValues();
		}

		private void UpdateLayoutCacheValues()
		{
			elementSizeCache.Set(elementSize.x, elementSize.y);
			spacingCache = spacing;
			cardCountCache = CardCount;
			slotIndex1Cache = slotIndex1;
			slotIndex2Cache = slotIndex2;
			layoutModeCache = layoutMode;
		}

		/// <summary>
		/// Centres the row on the deck origin. Horizontal with width 100, spacing 20 and 4
		/// elements: step 120, origin -(4/2)*120 + 60 = -180, giving -180, -60, 60, 180; with 3
		/// elements the origin is -120, giving -120, 0, 120. A zero size also drops the spacing, so
		/// a collapsed deck stacks everything at 0.
		/// </summary>
		private Vector2 GetElememtLocalPositionAt(int i)
		{
			if (layoutMode == LayoutMode.Horizontal)
			{
				Vector2 elementPadding = new Vector2(elementSize.x == 0 ? 0 : spacing.x, 0);
				origin.x = -(ElementCount / 2) * (elementSize.x + elementPadding.x) + (ElementCount % 2 == 0 ? (elementSize.x + elementPadding.x) / 2 : 0);
				origin.y = 0;
				return new Vector2(origin.x + i * (elementSize.x + elementPadding.x), 0);
			}
			else
			{
				Vector2 elementPadding = new Vector2(0, elementSize.y == 0 ? 0 : spacing.y);
				origin.x = 0;
				origin.y = -(ElementCount / 2) * (elementSize.y + elementPadding.y) + (ElementCount % 2 == 0 ? (elementSize.y + elementPadding.y) / 2 : 0);
				return new Vector2(0, origin.y + i * (elementSize.y + elementPadding.y));
			}
		}

		/// <summary>
		/// World-space version of the same position, through this deck's transform.
		/// </summary>
		private Vector3 GetElementPositionAt(int index)
		{
			return transform.TransformPoint(GetElememtLocalPositionAt(index));
		}

		private void UpdateExpandedElementSize()
		{
			elementSizeExpanded.Set(elementSize.x, elementSize.y);
		}

		public void Collapse()
		{
			// The sound plays only when the deck is not already collapsed.
			if (elementSize.x != 0)
			{
				SoundMgr.PlaySoundOnCam(settings.audioCollapse, 0.4f);
			}
			elementSize = Vector3.zero;
			UpdateLayout();
		}

		/// <summary>
		/// Waits the full easing time so a caller can yield until the cards have settled.
		/// </summary>
		public IEnumerator CollapseAsync()
		{
			Collapse();
			yield return new WaitForSeconds(easingDuration);
		}

		public void Expand()
		{
			// The sound plays only when the size actually changes back.
			if (elementSize.x != elementSizeExpanded.x)
			{
				SoundMgr.PlaySoundOnCam(settings.audioExpand, 0.4f);
			}
			elementSize = elementSizeExpanded;
			UpdateLayout();
		}

		public IEnumerator ExpandAsync()
		{
			Expand();
			yield return new WaitForSeconds(easingDuration);
		}

		/// <summary>
		/// Plays each card's success animation in sibling order, 0.3 s apart, with a sound per
		/// card.
		/// </summary>
		public IEnumerator AnimateSuccess()
		{
			foreach (Transform card in cardContainer)
			{
				card.GetComponent<CardView>().SuccessAnimation();
				SoundMgr.PlaySoundOnCam(settings.audioRightCard, 0.4f);
				yield return new WaitForSeconds(.3f);
			}
		}

		public bool ContainsCard(CardView card)
		{
			// True for descendants at any depth, not only direct children.
			return card.transform.IsChildOf(cardContainer);
		}

		/// <summary>
		/// Moves a card into this deck at a sibling index, or appends it when index is -1. A card
		/// from another deck gets this deck's drag handlers, the old deck drops its handlers, then
		/// it is reparented; the old deck relays out on its own next Update when its card count
		/// changes.
		/// </summary>
		public void AddCard(CardView card, int index = -1, bool animated = true)
		{
			if (card.transform.parent != cardContainer)
			{
				SetUpCardInteraction(card);

				// Looked up before SetParent, so this finds the deck the card is leaving.
				CardDeck fromDeck = card.GetComponentInParent<CardDeck>();

				if (fromDeck)
				{
					fromDeck.RemoveCard(card);
				}

				card.transform.SetParent(cardContainer);
				// SetParent keeps the world transform, so the scale is reset to match the
				// container.
				card.transform.localScale = Vector3.one;

				if (index != -1)
				{
					card.transform.SetSiblingIndex(index);
				}
				else
				{
					card.transform.SetAsLastSibling();
				}
			}
			else
			{
				// A card already in this deck is only reordered, and only when an index is given.
				if (index != -1)
				{
					card.transform.SetSiblingIndex(index);
				}
			}
			if (!animated)
			{
				// The final spot is taken from the sibling index, which matches the row position
				// while no open slot sits before the card.
				card.transform.localPosition = GetElememtLocalPositionAt(card.transform.GetSiblingIndex());
			}
			// Still runs when not animated, easing the other cards into their new places.
			UpdateLayout();
		}

		public IEnumerator AddCardAsync(CardView card, int index = -1, bool animated = true)
		{
			AddCard(card, index, animated);
			if (animated)
			{
				// Waits only when the move was animated.
				yield return new WaitForSeconds(easingDuration);
			}
		}

		/// <summary>
		/// Handlers are added without removing first, so this must run once per membership; AddCard
		/// calls it only for cards coming from elsewhere and Start only for cards already present.
		/// </summary>
		private void SetUpCardInteraction(CardView card)
		{
			card.onBeginDrag += OnCardBeginDrag;
			card.onDrag += OnCardDrag;
			card.onEndDrag += OnCardEndDrag;
			card.Interactable = interactable;
		}

		private void SetDownCardInteraction(CardView card)
		{
			card.onBeginDrag -= OnCardBeginDrag;
			card.onDrag -= OnCardDrag;
			card.onEndDrag -= OnCardEndDrag;
		}

		/// <summary>
		/// Only unhooks the drag handlers; the card stays a child until someone reparents it, as
		/// AddCard does.
		/// </summary>
		public void RemoveCard(CardView card)
		{
			if (!ContainsCard(card))
			{
				throw new ArgumentException("The card " + card.name + " is not contained in deck " + name);
			}
			SetDownCardInteraction(card);
		}

		/// <summary>
		/// Buffer reused by every RemoveAll call.
		/// </summary>
		private readonly List<CardView> tempCards = new List<CardView>();

		public IEnumerable<CardView> RemoveAll()
		{
			return RemoveAll(c => true);
		}

		/// <summary>
		/// Lazy: nothing happens until the result is enumerated. Matching cards are collected
		/// first, then each is unhooked as it is yielded.
		/// </summary>
		public IEnumerable<CardView> RemoveAll(Predicate<CardView> filter)
		{
			tempCards.Clear();
			foreach (Transform child in cardContainer)
			{
				CardView card = child.GetComponent<CardView>();
				if (filter(card))
				{
					tempCards.Add(card);
				}
			}
			foreach (CardView card in tempCards)
			{
				RemoveCard(card);
				yield return card;
			}
		}

		/// <summary>
		/// Compares world positions of every card; returns null when the deck has no cards.
		/// </summary>
		public CardView GetClosestCard(CardView candidate)
		{
			float minDistance = float.MaxValue;
			Transform bestTransform = null;
			foreach (Transform child in cardContainer)
			{
				float d = Vector3.Distance(candidate.transform.position, child.transform.position);
				if (d < minDistance)
				{
					minDistance = d;
					bestTransform = child;
				}
			}
			if (bestTransform == null)
			{
				return null;
			}
			else
			{
				return bestTransform.GetComponent<CardView>();
			}
		}

		/// <summary>
		/// Gives the row index where the dragged card would go: the closest card's index when the
		/// card is on its near side (left, or above when vertical), otherwise one past it. With a
		/// single card the far side gives 2, matching the slot ShowSlots opens at 2 after the card
		/// at 1.
		/// </summary>
		public int GetClosestCandidateIndex(CardView card)
		{
			CardView candidate = GetClosestCard(card);

			switch (layoutMode)
			{
				case LayoutMode.Vertical:
					{
						if (card.transform.position.y > candidate.transform.position.y)
						{
							return candidate.transform.GetSiblingIndex();
						}
						else
						{
							if (CardCount > 1)
							{
								return candidate.transform.GetSiblingIndex() + 1;
							}
							else
							{
								return candidate.transform.GetSiblingIndex() + 2;
							}
						}
					}
				case LayoutMode.Horizontal:
					{
						if (card.transform.position.x < candidate.transform.position.x)
						{
							return candidate.transform.GetSiblingIndex();
						}
						else
						{
							if (CardCount > 1)
							{
								return candidate.transform.GetSiblingIndex() + 1;
							}
							else
							{
								return candidate.transform.GetSiblingIndex() + 2;
							}
						}
					}
				default:
					{
						return -1;
					}
			}
		}

		/// <summary>
		/// Returns the candidate index only when an open slot sits at it and the card's rect
		/// overlaps that slot; otherwise -1.
		/// </summary>
		public int GetClosestOverlappingIndex(CardView card)
		{
			int candidateIndex = GetClosestCandidateIndex(card);
			CardSlot candidateSlot = candidateIndex == slotIndex1 ? cardSlot1 : candidateIndex == slotIndex2 ? cardSlot2 : null;
			return candidateSlot && Overlaps(candidateSlot.GetComponent<RectTransform>(), card.GetComponent<RectTransform>()) ? candidateIndex : -1;
		}

		/// <summary>
		/// With several cards one slot opens at the candidate index; with exactly one card both
		/// open at rows 0 and 2, flanking the card at row 1. An empty deck opens no slot. Layout
		/// reruns only when a slot index changed, and the slot the card overlaps is highlighted.
		/// </summary>
		public void ShowSlots(CardView potential)
		{
			slotContainer.gameObject.SetActive(true);
			int candidateIndex = GetClosestCandidateIndex(potential);
			if (CardCount > 1)
			{
				cardSlot1.gameObject.SetActive(true);
				cardSlot2.gameObject.SetActive(false);
				bool changed = slotIndex1 != candidateIndex || slotIndex2 != -1;
				slotIndex1 = candidateIndex;
				slotIndex2 = -1;
				if (changed)
				{
					UpdateLayout();
				}
			} else if (CardCount == 1)
			{
				cardSlot1.gameObject.SetActive(true);
				cardSlot2.gameObject.SetActive(true);
				bool changed = slotIndex1 != 0 || slotIndex2 != 2;
				slotIndex1 = 0;
				slotIndex2 = 2;
				if (changed)
				{
					UpdateLayout();
				}
			}
			int overlappingIndex = GetClosestOverlappingIndex(potential);
			cardSlot1.Highlight = overlappingIndex == slotIndex1;
			cardSlot2.Highlight = overlappingIndex == slotIndex2;
		}

		/// <summary>
		/// Slot positions go back to zero so the next ShowSlots snaps them in instead of sliding
		/// (see UpdateLayout).
		/// </summary>
		public void HideSlots()
		{
			slotContainer.gameObject.SetActive(false);
			slotIndex1 = -1;
			slotIndex2 = -1;
			cardSlot1.transform.localPosition = Vector3.zero;
			cardSlot2.transform.localPosition = Vector3.zero;
			UpdateLayout();
		}

		/// <summary>
		/// Compares the two rects in world space, moving each centre and scaling each size through
		/// its own transform.
		/// </summary>
		private bool Overlaps(RectTransform r1, RectTransform r2)
		{
			Rect rect1 = r1.rect;
			rect1.center = r1.TransformPoint(rect1.center);
			rect1.size = r1.TransformVector(rect1.size);
			Rect rect2 = r2.rect;
			rect2.center = r2.TransformPoint(rect2.center);
			rect2.size = r2.TransformVector(rect2.size);
			return rect1.Overlaps(rect2);
		}

		/// <summary>
		/// The deck re-raises each card event only when something has subscribed.
		/// </summary>
		private void OnCardBeginDrag(CardView card)
		{
			if (onCardBeginDrag != null) onCardBeginDrag(card);
		}

		private void OnCardDrag(CardView card)
		{
			if (onCardDrag != null) onCardDrag(card);
		}

		private void OnCardEndDrag(CardView card)
		{
			if (onCardEndDrag != null) onCardEndDrag(card);
		}

		public enum LayoutMode
		{
			Vertical,
			Horizontal
		}
	}
}
