using System;
using System.Collections.Generic;
using TalreLin.School.Activities.CardLine.Card.View;
using TalreLin.School.Utilities;
using TalreLin.UnitSystem;
using UnityEngine;
using Debug = UnityEngine.Debug;
namespace TalreLin.School.Activities.CardLine.Card.Model  {
	
	[CreateAssetMenu(fileName = "CardBundle", menuName = "We Want To Create/CardLine/CardBundle", order = 1)]
	public class CardBundle : ScriptableObject {
		[Tooltip("If undefined, units are not taken into account")]
		[SerializeField]
		protected UnitSystem.UnitSystem unitSystem;
		[SerializeField]
		protected Sprite icon;
		[SerializeField]
		protected CardThumbnailView customThumbnailPrefab;
		[SerializeField]
		protected CardVerificationMode verificationMode;
		[SerializeField]
		protected CardThumbnailType thumbnailType = CardThumbnailType.Image;
		[SerializeField]
		protected bool syncValueAndOrder;
		[SerializeField]
		private List<Card> cards;

		[Header("Utilities")] [Entities.Attributes.ReadOnlyInInspector] [SerializeField]
		private string path;

		public List<Card> Cards
		{
			// Lazily replaces a null list with an empty one and stores it, so callers never get
			// null.
			get { return cards = cards != null ? cards : new List<Card>(); }
		}
		
		public UnitSystem.UnitSystem UnitSystem
		{
			get { return unitSystem; }
		}
		
		public Sprite Icon
		{
			get { return icon; }
		}

		public CardVerificationMode VerificationMode
		{
			get { return verificationMode; } 
			// Pushes the bundle-level mode down to every card so cards and bundle stay in step.
			set
			{
				verificationMode = value;
				foreach (Card card in Cards)
				{
					card.verificationMode = verificationMode;	
				}
			}
		}

		public bool SyncValueAndOrder
		{
			get { return syncValueAndOrder; }
			set { syncValueAndOrder = value; }
		}
		
		/// <summary>
		/// Scratch list reused by the random draws to avoid allocating on each call; its contents
		/// are only valid during one call.
		/// </summary>
		protected List<Card> computeCards = new List<Card>();
		
		public string Path
		{
			get { return path; }
			set { path = value; }
		}
		
		public CardThumbnailType ThumbnailType
		{
			get { return thumbnailType; }
			// Like VerificationMode, copies the bundle setting onto every existing card.
			set
			{
				thumbnailType = value;
				foreach (Card card in Cards)
				{
					card.thumbnailType = value;	
				}
			}
		}

		public CardThumbnailView CustomThumbnailPrefab
		{
			get { return customThumbnailPrefab; } 
			set { customThumbnailPrefab = value; }
		}

		/// <summary>
		/// In order to avoid modifying cards in the card bundle, you must
		/// use this method when you need the cards to be modified.
		/// </summary>
		public CardBundle Clone()
		{
			// Returns a full copy of this asset, so edits to the copy's cards leave the original
			// asset untouched.
			return Instantiate(this);
		}
		
		/// <summary>
		/// Round card values
		/// </summary>
		public void Round()
		{
			foreach (Card card in Cards)
			{
				card.value = Mathf.Round(card.value);
			}
		}

		public virtual Card GetCard(string name)
		{
			return Cards.Find(c => c.name == name);
		}
		
		public virtual Card GetCard(float value)
		{
			return Cards.Find(c => c.value == value);
		}

		/// <summary>
		/// Adds a card to the bundle.
		/// An exception is thrown if the card is already added.
		/// </summary>
		/// <param name="cardName">Name of the card</param>
		/// <param name="sprite">Icon associated with the card</param>
		/// <param name="value">Value associated with the card</param>
		/// <param name="unit">Unit associated with the card</param>
		public void AddCard(string cardName, Sprite sprite, float value, string unit)
		{
			// Cards built here always use an image thumbnail, whatever the bundle's ThumbnailType
			// is.
			AddCard(new Card { name = cardName, icon = sprite, value = value, unit = unit, thumbnailType = CardThumbnailType.Image });
		}
		
		/// <summary>
		/// Adds a card to the bundle.
		/// An exception is thrown if the card is already added.
		/// </summary>
		/// <param name="card">The Card object to add.</param>
		public void AddCard(Card card)
		{
			// Uniqueness is by name only; two cards with equal values but different names are both
			// accepted.
			if (Contains(card))
				throw new ArgumentException($"The card {card.name} is already contained");
			Cards.Add(card);
		}
		
		/// <summary>
		/// Check if a card with the same name exist in this CardBundle.
		/// </summary>
		/// <param name="card">The Card to check.</param>
		/// <returns>Whether a card with the same name exist.</returns>
		public bool Contains(Card card)
		{
			return Cards.Find(c => c.name == card.name) != null;
		}
		
		/// <summary>
		/// Updates a card which was already added. If no card has been added with this name, nothing is done.
		/// </summary>
		/// <param name="cardName">Name of the card which must exist</param>
		/// <param name="sprite">Updated icon</param>
		/// <param name="value">Updated value</param>
		/// <param name="unit">Updated unit</param>
		public void UpdateCard(string cardName, Sprite sprite, float value, string unit)
		{
			Card card = GetCard(cardName);
			if (card != null)
			{
				// Reassigning the name is a no-op because the card was found by this name; the
				// card keeps its place in the list.
				card.name = cardName;
				card.icon = sprite;
				card.value = value;
				card.unit = unit;
			}
		}

		/// <summary>
		/// Get a card whose value is greater than min and lower than max (or base value
		/// if a unit system is given) excluding cards listed in exclude.
		/// </summary>
		/// <param name="exclude">Cards to exclude from the shuffle</param>
		/// <param name="minValue">Card value or base value (if a unit system is given) must be greater than or equal to this</param>
		/// <param name="maxValue">Card value or base value (if a unit system is given) must be lesser than or equal to this</param>
		/// <returns>A random card</returns>
		public virtual Card GetRandomCard(List<Card> exclude, float minValue = float.MinValue, float maxValue = float.MaxValue)
		{
			Card card = null;
			// Shuffling a copy keeps the order of Cards unchanged while still giving a random
			// pick.
			computeCards.Clear();
			Cards.ForEach(c=> computeCards.Add(c));
			computeCards.Shuffle();
			foreach (var c in computeCards)
			{
				// With a unit system, limits compare base values, so cards in different units
				// compare on one scale.
				var cardValue = unitSystem != null ? unitSystem.GetBaseValue(c.value, c.unit) : c.value;
				// Clamp equals the value only when minValue <= value <= maxValue, so both limits
				// are inclusive.
				if (!exclude.Contains(c)
					&& Mathf.Clamp(cardValue, minValue, maxValue) == cardValue)
				{
						card = c;
						break;
				}
			}
			// Null when every card is excluded or out of range.
			return card;
		}

		/// <summary>
		/// Get a random deck of cards whose values are greater than min and
		/// lower than max (or base value if a unit system is given), added
		/// to the cards already listed in deck.
		/// If there are not enough cards, an exception is thrown.
		/// </summary>
		/// <param name="cardCount">The number of cards that must be present in the deck</param>
		/// <param name="deck">The deck to compute into - you don't usually need to use this parameter</param>
		/// <param name="minValue">Card value or base value (if a unit system is given) must be greater than or equal to this</param>
		/// <param name="maxValue">Card value or base value (if a unit system is given) must be lesser than or equal to this</param>
		public virtual List<Card> GetRandomDeck(int cardCount, List<Card> deck = null, float minValue = float.MinValue, float maxValue = float.MaxValue)
		{
			// Cards already in the given deck count toward cardCount, and new cards are appended
			// to that same list.
			deck = deck == null ? new List<Card>() : deck;
			computeCards.Clear();
			Cards.ForEach(c=> computeCards.Add(c));
			computeCards.Shuffle();
			foreach (var c in computeCards)
			{
				var cardValue = unitSystem != null ? unitSystem.GetBaseValue(c.value, c.unit) : c.value;
				// Unlike GetRandomCard, cards already in the deck are not skipped, so a card
				// passed in can be added twice.
				if (Mathf.Clamp(cardValue, minValue, maxValue) == cardValue)
				{
					deck.Add(c);
					if (deck.Count == cardCount)
					{
						break;
					}
				}
			}
			// The deck is filled and returned only if the shuffle found enough matching cards;
			// otherwise the partly filled list is left behind and this throws.
			if (deck.Count < cardCount)
			{
				throw new ArgumentException($"Card bundle {name} cannot create a random deck of {cardCount} cards with min {minValue} and max {maxValue}");
			}
			return deck;
		}

		/// <summary>
		/// Checks if a deck is ordered (values greater or equal than base values if a unit system is defined).
		/// </summary>
		public bool IsDeckOrdered(IEnumerable<Card> deck)
		{
			var isOrdered = true;
			// Starting at float.MinValue lets the first card always pass; an empty deck counts as
			// ordered.
			var lastCardValue = float.MinValue;
			foreach (var c in deck)
			{
				var cardValue = unitSystem != null ? unitSystem.GetBaseValue(c.value, c.unit) : c.value;
				// Equal values count as ordered, and Approximately also tolerates float rounding,
				// e.g. 0.1+0.2 against 0.3.
				if (lastCardValue <= cardValue || Mathf.Approximately(lastCardValue, cardValue))
				{
					lastCardValue = cardValue;
				}
				else
				{
					isOrdered = false;
					break;
				}
			}
			return isOrdered;
		}
		
		public void SyncValueFromOrder()
		{
			// Values become 1, 2, 3... in list order, so the list order defines the ordering.
			for (int i = 0; i < Cards.Count; i++)
			{
				Cards[i].value = (i + 1);
			}
		}
	}
}
