/*
 * Loads and localizes card bundles, holds the current one, and forwards card and deck requests to
 * it. SetCardBundle localizes and stores a bundle, and it must run before the random or ordering
 * methods, which throw otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.School.Activities.CardLine.Card.Model {
	public class CardManager {
		[Inject]
		private List<ICardBundleLoader> loaders;
		[Inject]
		private List<ICardBundleLocalizer> localizers;

		/// <summary>
		/// Only SetCardBundle sets this field; the local variable in LoadCardBundle shadows it, so
		/// loading alone does not select a bundle.
		/// </summary>
		private CardBundle bundle;
		
		public CardBundle LoadCardBundle(string resource)
		{
			CardBundle bundle = Resources.Load<CardBundle>(resource);
			if (!bundle)
			{
				// A Resources asset at that path takes priority; otherwise the first loader that
				// returns a non-null bundle is used.
				foreach (var loader in loaders)
				{
					bundle = loader.Load(resource);
					if (bundle != null)
					{
						break;
					}
				}
			}
			if (!bundle)
			{
				throw new ArgumentException($"Impossible to load card bundle {resource}");
			}
			// Returns a copy made by Object.Instantiate, not the loaded or generated bundle
			// itself.
			return Object.Instantiate(bundle);
		}
		
		public CardBundle LocalizeCardBundle(CardBundle bundle)
		{
			foreach (var localizer in localizers)
			{
				try
				{
					// The first localizer that returns true ends the search. A thrown exception is
					// ignored and the next localizer is tried, and if none applies, the bundle
					// comes back unchanged.
					if (localizer.Localize(ref bundle))
					{
						break;
					}
					
				}
				catch
				{ }
			}
			return bundle;
		}

		public CardBundle SetCardBundle(CardBundle bundle)
		{
			return this.bundle = LocalizeCardBundle(bundle);
		}

		public Card GetRandomCard(List<Card> exclude, float minValue = float.MinValue, float maxValue = float.MaxValue)
		{
			if (!bundle) throw new InvalidOperationException("You must set a card bundle before calling this method");
			return bundle.GetRandomCard(exclude, minValue, maxValue);
		}

		public List<Card> GetRandomDeck(int cardCount, List<Card> cards = null, float minValue = float.MinValue, float maxValue = float.MaxValue)
		{
			if (!bundle) throw new InvalidOperationException("You must set a card bundle before calling this method");
			return bundle.GetRandomDeck(cardCount, cards, minValue, maxValue);
		}

		public bool IsDeckOrdered(List<Card> deck)
		{
			if (!bundle) throw new InvalidOperationException("You must set a card bundle before calling this method");
			return bundle.IsDeckOrdered(deck);
		}
	}
}
