/*
 * Connects card decks by directed transitions and turns drags between them into drops. Each
 * registered deck forwards its cards' drag events here: begin-drag records the card, each drag
 * shows insertion slots on every deck reachable from the card's current deck, and end-drag looks
 * for an overlapped slot among those targets. The first overlapped target either takes the card
 * directly or, when onCandidateOperation has listeners, becomes a CardDeckOperation that a
 * listener must Accept or Refuse. Start registers decks and transitions from settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TalreLin.Entities.Attributes;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TalreLin.School.Activities.CardLine.Card.View.Deck
{
	public class CardDeckManager : MonoBehaviour
	{
		public delegate void CardDeckOperationEvent(CardDeckOperation operation);

		// EVENTS:

		public event CardDeckOperationEvent onCandidateOperation;

		[Serializable]
		public class Settings
		{
			public CardDeck cardDeckPrefab;
			public List<CardDeck> startDecks;
			public List<CardDeckTransition> startTransitions;
		}
		[SerializeField]
		private Settings settings;

		private void Start()
		{
			foreach (var deck in settings.startDecks)
			{
				AddDeck(deck);
			}
			foreach (var transition in settings.startTransitions)
			{
				AddTransition(transition.source, transition.target);
			}
		}

		/// <summary>
		/// Registered decks in registration order.
		/// </summary>
		[SerializeField]
		[ReadOnlyInInspector]
		private List<CardDeck> decks = new List<CardDeck>();
		public IEnumerable<CardDeck> Decks
		{
			get
			{
				foreach (var deck in decks)
				{
					yield return deck;
				}
			}
		}

		/// <summary>
		/// Registering the same deck twice throws, so each deck's events are subscribed once.
		/// </summary>
		public void AddDeck(CardDeck deck)
		{
			if (decks.Contains(deck))
			{
				throw new ArgumentException("Card deck " + deck.name + " already added");
			}
			deck.onCardBeginDrag += OnCardBeginDrag;
			deck.onCardDrag += OnCardDrag;
			deck.onCardEndDrag += OnCardEndDrag;
			decks.Add(deck);
		}

		/// <summary>
		/// Matches by object name and returns the first hit or null, so decks need distinct names
		/// for ContainsDeck and RemoveDeck to behave.
		/// </summary>
		public CardDeck GetDeck(string name)
		{
			return decks.Find(d => d.name == name);
		}

		public bool ContainsDeck(string name)
		{
			return GetDeck(name) != null;
		}

		/// <summary>
		/// Transitions from or to the removed deck stay in the transition map.
		/// </summary>
		public void RemoveDeck(CardDeck deck)
		{
			if (!ContainsDeck(deck.name))
			{
				throw new ArgumentException("Deck " + deck.name + " does not exist");
			}
			decks.Remove(deck);
			deck.onCardBeginDrag -= OnCardBeginDrag;
			deck.onCardDrag -= OnCardDrag;
			deck.onCardEndDrag -= OnCardEndDrag;
		}

		public void LoadDeck(string resource)
		{
			// A missing resource is ignored and no deck is added.
			CardDeck prefab = Resources.Load<CardDeck>(resource);
			if (prefab)
			{
				AddDeck(Instantiate(prefab));
			}
		}

		/// <summary>
		/// Outgoing transitions per source deck; a source whose list empties is removed.
		/// </summary>
		private readonly Dictionary<CardDeck, List<CardDeckTransition>> deckTransitionMap = new Dictionary<CardDeck, List<CardDeckTransition>>();

		public bool ContainsTransition(CardDeck source, CardDeck target)
		{
			if (!deckTransitionMap.ContainsKey(source))
			{
				return false;
			}
			return deckTransitionMap[source].Find(t => t.target == target) != null;
		}

		public void AddTransition(CardDeckTransition transition)
		{
			AddTransition(transition.source, transition.target);
		}

		/// <summary>
		/// One transition per ordered pair; A to B does not allow B to A, and adding a duplicate
		/// throws.
		/// </summary>
		public void AddTransition(CardDeck source, CardDeck target)
		{
			if (ContainsTransition(source, target))
			{
				throw new ArgumentException("Transition " + source.name + " -> " + target.name + " already exists");
			}
			if (!deckTransitionMap.ContainsKey(source))
			{
				deckTransitionMap[source] = new List<CardDeckTransition>();
			}
			deckTransitionMap[source].Add(new CardDeckTransition
			{
				source = source,
				target = target
			});
		}

		public void RemoveTransition(CardDeck source, CardDeck target)
		{
			if (!ContainsTransition(source, target))
			{
				throw new ArgumentException("Transition " + source.name + " -> " + target.name + " does not exist");
			}
			deckTransitionMap[source].RemoveAll(t => t.source == source && t.target == target);
			if (deckTransitionMap[source].Count == 0)
			{
				deckTransitionMap.Remove(source);
			}
		}

		public CardDeckTransition GetTransition(CardDeck source, CardDeck target)
		{
			if (!ContainsTransition(source, target))
			{
				throw new ArgumentException("Transition " + source.name + " -> " + target.name + " does not exist");
			}
			return deckTransitionMap[source].Find(t => t.source == source && t.target == target);
		}

		/// <summary>
		/// Same lookup as GetTransition, but returns null instead of throwing.
		/// </summary>
		public CardDeckTransition TryGetTransition(CardDeck source, CardDeck target)
		{
			if (!ContainsTransition(source, target))
			{
				return null;
			}
			return deckTransitionMap[source].Find(t => t.source == source && t.target == target);
		}

		public IEnumerable<CardDeck> GetPotentialTargeDecks(CardDeck source)
		{
			if (deckTransitionMap.ContainsKey(source))
			{
				foreach (CardDeckTransition t in deckTransitionMap[source])
				{
					yield return t.target;
				}
			}
		}

		/// <summary>
		/// Yields in insertion order, which sets the order end-drag checks targets.
		/// </summary>
		public IEnumerable<CardDeckTransition> GetPotentialTransitions(CardDeck source)
		{
			if (deckTransitionMap.ContainsKey(source))
			{
				foreach (CardDeckTransition t in deckTransitionMap[source])
				{
					yield return t;
				}
			}
		}

		/// <summary>
		/// Cards whose begin-drag was seen and whose drag has not ended or been stopped.
		/// </summary>
		private readonly List<CardView> draggingCards = new List<CardView>();

		/// <summary>
		/// Lays out each dragged card's current deck to pull it back and forgets it, so its later
		/// end-drag does nothing.
		/// </summary>
		public void StopCardDrag()
		{
			foreach (CardView card in draggingCards)
			{
				card.GetComponentInParent<CardDeck>().UpdateLayout();
			}
			draggingCards.Clear();
		}

		private void OnCardBeginDrag(CardView card)
		{
			draggingCards.Add(card);
		}

		private void OnCardDrag(CardView card)
		{
			// The source deck is looked up from the card's current parent on each drag event.
			CardDeck sourceDeck = card.GetComponentInParent<CardDeck>();
			foreach (CardDeckTransition transition in GetPotentialTransitions(sourceDeck))
			{
				transition.target.ShowSlots(card);
			}
		}

		private void OnCardEndDrag(CardView card)
		{
			// Ignores cards not recorded at begin-drag or already cleared by StopCardDrag.
			if (draggingCards.Contains(card))
			{
				draggingCards.Remove(card);
				CardDeck sourceDeck = card.GetComponentInParent<CardDeck>();
				bool dropped = false;
				foreach (CardDeckTransition transition in GetPotentialTransitions(sourceDeck))
				{
					CardDeck targetDeck = transition.target;
					int overlappingIndex = targetDeck.GetClosestOverlappingIndex(card);
					// Only the first overlapped target takes the card.
					// With a listener, the card stays in its source deck until Accept or Refuse is
					// called. Without one, the card is appended at the end of the target and the
					// slot index is ignored.
					if (overlappingIndex >= 0 && !dropped)
					{
						dropped = true;
						if (onCandidateOperation != null)
						{
							onCandidateOperation(new CardDeckOperation {
								transition = transition,
								candidate = card,
								index = overlappingIndex
							});
						}
						else
						{
							targetDeck.AddCard(card);
							card.SuccessAnimation();
						}
					}
					else
					{
						// The card returns to its place in the source deck for each target that
						// does not take it.
						sourceDeck.UpdateLayout();
					}
					// Every target's slots close after the check, whether it took the card or not.
					transition.target.HideSlots();
				}
			}
		}
	}

	/// <summary>
	/// A proposed drop: the card, the transition it would follow and its row index in the target.
	/// </summary>
	public class CardDeckOperation
	{
		public CardDeckTransition transition;
		public CardView candidate;
		public int index;

		/// <summary>
		/// AddCard inserts at the proposed index and relays out the target.
		/// </summary>
		public void Accept()
		{
			candidate.SuccessAnimation();
			transition.target.AddCard(candidate, index);
			transition.target.UpdateLayout();
		}

		/// <summary>
		/// The card has not moved, so relaying out the source pulls it back into place.
		/// </summary>
		public void Refuse()
		{
			candidate.FailureAnimation();
			transition.source.UpdateLayout();
		}
	}

	[Serializable]
	public class CardDeckTransition
	{
		public CardDeck source;
		public CardDeck target;

		/// <summary>
		/// Lets a transition be tested directly in a condition; true when it is not null.
		/// </summary>
		public static implicit operator bool(CardDeckTransition transition)
		{
			return transition != null;
		}
	}
}
