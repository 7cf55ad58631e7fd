/*
 * Drives the card line board: it owns the game deck and player deck views, creates and destroys
 * their cards through CardViewManager, and animates dealing and the player deck's movement. Start
 * registers both decks and a player-to-game transition with CardDeckManager and sends the player
 * deck off screen; AnimatePlayerDeckIn brings it back to the position saved in Start. When a card
 * move is proposed, CardDeckManager's candidate operation is translated from views into model
 * cards and handed to OnPlayerCandidateOperation, whose handler can accept or refuse it through
 * the wrapper. AnimateGameDeckDeal spins the chosen game-deck card through a set of options before
 * revealing it.
 */
using TalreLin.School.Activities.CardLine.Card.Model;
using TalreLin.School.Activities.CardLine.Card.View;
using TalreLin.School.Activities.CardLine.Card.View.Deck;
using TalreLin.School.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.CardLine.CardLine
{
    public class CardLineViewManager : MonoBehaviour
    {
        [Header("Dependencies")]
        [Inject]
        private CardViewManager cardViewManager;
        [SerializeField]
        private CardDeckManager cardDeckManager;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private Image boardIcon;

        [Serializable]
        public class Settings
        {
            public AudioClip audioDeckMove;
        }

        [Header("Parameters")]
        [SerializeField, Inject(Optional = true), Tooltip("Beware this settings can be overriden by injection")]
        private Settings settings;

        [SerializeField]
        private CardDeck gameDeck;
        public CardDeck GameDeck => gameDeck;

        [SerializeField]
        private CardDeck playerDeck;
        public CardDeck PlayerDeck => playerDeck;

        /// <summary>
        /// Filled in Start before the deck is moved, so AnimatePlayerDeckIn returns to the scene
        /// position.
        /// </summary>
        private Vector3 playerDeckOriginalPosition = Vector3.zero;

        public delegate void CardDeckOperationEvent(CardDeckOperationWrapper operation);

        private List<Card.Model.Card> cards = new List<Card.Model.Card>();
        /// <summary>
        /// Reused buffers for AnimateGameDeckDeal; cleared on each call and shuffled in place by
        /// FlipAnimation.
        /// </summary>
        private readonly List<Sprite> sprites = new List<Sprite>();
        private readonly List<string> texts = new List<string>();

        public event CardDeckOperationEvent OnPlayerCandidateOperation;

        public void Start()
        {
            playerDeckOriginalPosition = playerDeck.transform.position;
            cardDeckManager.AddDeck(gameDeck);
            cardDeckManager.AddDeck(playerDeck);
            // Only moves from the player deck into the game deck are registered.
            cardDeckManager.AddTransition(playerDeck, gameDeck);

            cardDeckManager.onCandidateOperation += OnCandidateOperation;

            // The player deck starts off screen below the view.
            StartCoroutine(AnimatePlayerDeckOut());
        }

        private void OnDestroy()
        {
            // Unity's null check, since the manager may already be destroyed when this object is
            // torn down.
            if (cardDeckManager)
            {
                cardDeckManager.onCandidateOperation -= OnCandidateOperation;
            }
        }

        public void EnableScroll(bool enabled)
        {
            scrollRect.enabled = enabled;
        }

        public void CenterScroll()
        {
            scrollRect.content.localPosition = Vector2.zero;
        }

        public IEnumerator CenterScrollAnimation()
        {
            yield return AnimationUtils.Move(scrollRect.content, scrollRect.content.localPosition,
                Vector3.zero, 0.5f, VALROVIA.Core.Math.Ease.CubicOut);
        }

        /// <summary>
        /// Gives the handler model cards instead of views; targetDeck is a lazy sequence resolved
        /// through CardViewManager only when it is enumerated.
        /// </summary>
        public class CardDeckOperationWrapper
        {
            public CardDeckOperation operation;

            public IEnumerable<Card.Model.Card> targetDeck;

            public Card.Model.Card candidate;

            public int index;

            public void Accept()
            {
                operation.Accept();
            }

            public void Refuse()
            {
                operation.Refuse();
            }

        }

        /// <summary>
        /// With no subscriber the operation is refused outright.
        /// </summary>
        private void OnCandidateOperation(CardDeckOperation operation)
        {
            if (OnPlayerCandidateOperation != null)
            {
                var target = cardViewManager.GetCards(operation.transition.target.Cards);
                var candidate = cardViewManager.GetCard(operation.candidate);
                var index = operation.index;
                OnPlayerCandidateOperation.Invoke(new CardDeckOperationWrapper
                {
                    targetDeck = target,
                    candidate = candidate,
                    index = index,
                    operation = operation
                });
            }
            else
            {
                operation.Refuse();
            }
        }

        public void SetBoardIcon(Sprite icon)
        {
            boardIcon.sprite = icon;
            // A null sprite hides the image; any sprite shows it.
            boardIcon.enabled = icon;
        }

        public void StopCardDrag()
        {
            cardDeckManager.StopCardDrag();
        }

        /// <summary>
        /// Requires a non-empty game deck holding the chosen card's view, and GetCardView throws
        /// KeyNotFoundException if the card has no view at all. Text bundles flip through their
        /// cards' texts, or a random deck of 5 when there are two or fewer, plus the chosen card;
        /// image bundles use every card's icon, so chosen.icon must be among them; audio bundles
        /// flip through a single icon. Afterwards the chosen card's own content is restored, since
        /// the flip overwrote it with option values.
        /// </summary>
        public IEnumerator AnimateGameDeckDeal(CardBundle bundle, Card.Model.Card chosen, float minValue = float.MinValue, float maxValue = float.MaxValue)
        {
            if (gameDeck.transform.childCount == 0)
            {
                throw new InvalidOperationException("The game deck is empty");
            }

            var chosenView = cardViewManager.GetCardView(chosen);
            if (!chosenView || !gameDeck.ContainsCard(chosenView))
            {
                throw new ArgumentException("The chosen card " + chosen.name + " is not contained in the game deck");
            }

            gameDeck.ShowBack = true;

            sprites.Clear();
            texts.Clear();
            switch (bundle.ThumbnailType)
            {
                case CardThumbnailType.Text:
                    // Same rule as the loop below, so this text matches the option added for
                    // chosen: raw valueText, or the localized name when valueText is empty.
                    var text = string.IsNullOrEmpty(chosen.valueText) ? AccountServices.Localization.LegacyLocalizationManager.Get(chosen.name) : chosen.valueText;

                    cards.Clear();
                    cards = bundle.Cards.Count <= 2 ? bundle.GetRandomDeck(5, cards, minValue, maxValue).ToList() : bundle.Cards.ToList();
                    // Appended so the chosen text is always among the options, even when the
                    // random deck lacks it.
                    cards.Add(chosen);

                    foreach (var c in cards)
                    {
                        var t = string.IsNullOrEmpty(c.valueText) ? AccountServices.Localization.LegacyLocalizationManager.Get(c.name) : c.valueText;
                        texts.Add(t);
                    }

                    yield return chosenView.FlipAnimation(texts, text);
                    break;
                case CardThumbnailType.Image:
                    bundle.Cards.ForEach(c => sprites.Add(c.icon));
                    yield return chosenView.FlipAnimation(sprites, chosen.icon);
                    break;
                case CardThumbnailType.Audio:
                    // A single option: the first card's icon, or null for an empty bundle.
                    sprites.Add(bundle.Cards.FirstOrDefault()?.icon);
                    yield return chosenView.FlipAnimation(sprites, chosen.icon);
                    break;
            }

            yield return new WaitForSeconds(0.1f);
            // The flip left the view holding formatted option text or an option sprite;
            // repopulating restores the card's own values and verification.
            cardViewManager.PopulateCardView(chosen, chosenView);
            gameDeck.ShowBack = false;
            gameDeck.ShowVerification = chosen.verificationMode >= CardVerificationMode.OnSuccess;
        }

        public IEnumerator AnimatePlayerDeckOut()
        {
            var transform = playerDeck.transform;
            var start = playerDeck.transform.position;
            var end = playerDeckOriginalPosition;
            // orthographicSize is half the visible height, so y = -2 × size puts the deck one
            // half-height below the bottom edge of a camera centred at y = 0.
            end.y = -Camera.main.orthographicSize * 2;

            // Sound only when there are cards to see and the deck will actually move.
            if (playerDeck.CardCount > 0 && Vector3.Distance(start, end) > float.Epsilon)
            {
                SoundMgr.PlaySoundOnCam(settings.audioDeckMove, 0.4f);
            }

            yield return AnimationUtils.Move(transform, start, end, 0.8f, VALROVIA.Core.Math.Ease.CubicIn, VALROVIA.Core.Math.Ease.CubicIn);
        }

        public IEnumerator AnimatePlayerDeckIn()
        {
            var transform = playerDeck.transform;
            var start = playerDeck.transform.position;
            var end = playerDeckOriginalPosition;

            if (playerDeck.CardCount > 0 && Vector3.Distance(start, end) > float.Epsilon)
            {
                SoundMgr.PlaySoundOnCam(settings.audioDeckMove, 0.4f);
            }

            yield return AnimationUtils.Move(transform, start, end, 0.8f, VALROVIA.Core.Math.Ease.CubicOut, VALROVIA.Core.Math.Ease.CubicOut);
        }

        public void CreateGameDeck(List<Card.Model.Card> cards, bool showBack = true)
        {
            foreach (Card.Model.Card card in cards)
            {
                CardView cardView = cardViewManager.CreateCardView(card);
                gameDeck.AddCard(cardView);
                // Face-down by default; cards made by CreatePlayerDeck keep whatever face the
                // prefab sets.
                cardView.ShowBack = showBack; 
            }
        }

        public void DestroyGameDeck()
        {
            // Iterates a copy of the deck's cards while they are destroyed one by one.
            var cards = gameDeck.Cards.ToList();
            foreach (CardView view in cards)
            {
                cardViewManager.DestroyCardView(view);
            }
        }

        public void CreatePlayerDeck(List<Card.Model.Card> cards)
        {
            foreach (Card.Model.Card card in cards)
            {
                CardView cardView = cardViewManager.CreateCardView(card);
                playerDeck.AddCard(cardView);
            }
        }

        public void DestroyPlayerDeck()
        {
            // Same copy-then-destroy pass as DestroyGameDeck, for the player deck.
            var cards = playerDeck.Cards.ToList();
            foreach (CardView view in cards)
            {
                cardViewManager.DestroyCardView(view);
            }
        }
    }
}
