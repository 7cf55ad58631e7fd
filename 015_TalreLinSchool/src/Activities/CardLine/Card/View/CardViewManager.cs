/*
 * Creates card views from model cards and keeps a two-way map between each Card and its CardView,
 * so views coming back from drags resolve to their cards and the reverse. CreateCardView
 * instantiates the prefab through the container, registers both directions and fills the view;
 * PopulateCardView can be called again later to restore a view's content from its card. Lookups
 * throw KeyNotFoundException for anything not registered, and the destroy methods remove both
 * entries before destroying the GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Activities.CardLine.Card.Model;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Card.View
{
    public class CardViewManager
    {
        [Inject]
        private DiContainer injector;

        [Inject]
        private Settings settings;

        [Serializable]
        public class Settings
        {
            public CardView cardViewPrefab;
        }

        /// <summary>
        /// Updated together by CreateCardView and both DestroyCardView overloads.
        /// </summary>
        private readonly Dictionary<Model.Card, CardView> cardViewMap = new Dictionary<Model.Card, CardView>();
        private readonly Dictionary<CardView, Model.Card> viewCardMap = new Dictionary<CardView, Model.Card>();


        public CardView CreateCardView(Model.Card card)
        {
            var view = injector.InstantiatePrefabForComponent<CardView>(settings.cardViewPrefab);
            view.transform.localScale = Vector3.one;
            cardViewMap[card] = view;
            viewCardMap[view] = card;
            PopulateCardView(card, view);
            return view;
        }

        public void PopulateCardView(Model.Card card, CardView view)
        {
            view.ContentValue = card.value;
            // Null or empty valueText passes through unchanged; any other value is a localization
            // key, resolved here.
            view.ContentText = string.IsNullOrEmpty(card.valueText) ? card.valueText : AccountServices.Localization.LegacyLocalizationManager.Get(card.valueText);
            view.ContentImage = card.icon;
            view.ThumbnailType = card.thumbnailType;
            view.CustomThumbnailPrefab = card.customThumbnailPrefab;
            view.VerificationMode = card.verificationMode;

            // For Never, ContentVerification keeps whatever it held and the label is simply
            // hidden.
            if (card.verificationMode > CardVerificationMode.Never)
            {
                view.ShowVerification = card.verificationMode == CardVerificationMode.Always;
                string contentVerification = null;
                switch (view.ThumbnailType)
                {
                    case CardThumbnailType.Text:
                        // Value 3 with unit "cm" gives "3cm"; Custom and any other type leave the
                        // string null.
                        contentVerification = card.value.ToString() + card.unit;
                        break;
                    case CardThumbnailType.Image:
                    case CardThumbnailType.Audio:
                        // Prefers the localized valueText and otherwise falls back to the numeric
                        // form used for text cards.
                        contentVerification = !string.IsNullOrEmpty(card.valueText) ? AccountServices.Localization.LegacyLocalizationManager.Get(card.valueText) : card.value.ToString() + card.unit;
                        break;
                }
                view.ContentVerification = contentVerification;
            }
            else
            {
                view.ShowVerification = false; ;
            }

            // Applies everything set above, since the view's setters only store values.
            view.Refresh();
        }

        /// <summary>
        /// Lazy: each view is looked up only when the sequence is enumerated, so a view removed
        /// before then throws KeyNotFoundException at that point.
        /// </summary>
        public IEnumerable<Model.Card> GetCards(IEnumerable<CardView> views)
        {
            foreach (var view in views)
            {
                yield return GetCard(view);
            }
        }

        public CardView GetCardView(Model.Card card)
        {
            return cardViewMap[card];
        }

        public Model.Card GetCard(CardView view)
        {
            return viewCardMap[view];
        }

        public bool ContainsCardView(Model.Card card)
        {
            return cardViewMap.ContainsKey(card);
        }

        public bool ContainsCardView(CardView view)
        {
            return viewCardMap.ContainsKey(view);
        }

        public void DestroyCardView(CardView view)
        {
            if (!ContainsCardView(view))
            {
                throw new ArgumentException("The card " + view.name + " is not registered");
            }

            var card = GetCard(view);

            cardViewMap.Remove(card);
            viewCardMap.Remove(view);

            // Destroy is deferred to the end of the frame, but the maps forget the view at once.
            GameObject.Destroy(view.gameObject);
        }

        public void DestroyCardView(Model.Card card)
        {
            if (!ContainsCardView(card))
            {
                throw new ArgumentException("The card " + card.name + " is not registered");
            }
            var view = GetCardView(card);

            cardViewMap.Remove(card);
            viewCardMap.Remove(view);

            GameObject.Destroy(view.gameObject);
        }

        /// <summary>
        /// Destroys the view of every registered card not in used; cards are collected first
        /// because DestroyCardView removes dictionary entries, which would break a foreach still
        /// running over cardViewMap. used.Contains is a linear scan per card.
        /// </summary>
        public void Clean(List<Model.Card> used)
        {
            var remove = new List<Model.Card>();
            foreach (var pair in cardViewMap)
            {
                var card = pair.Key;
                if (!used.Contains(card))
                {
                    remove.Add(card);
                }
            }

            remove.ForEach(c => DestroyCardView(c));
        }

    }
}
