/*
 * Runs one round of the card-line game as a coroutine, from dealing to the win or lose ending.
 * StartPlaySession resets the round state and clears the board, then DealHand draws a random
 * player deck and a one-card game deck from the injected CardManager, animates them in and
 * subscribes to the view manager's candidate operations. OnPlayerCandidateOperation then judges
 * each card the player drops: it accepts or refuses the card, counts refused tries and flags a
 * win. The coroutine waits until PlayerHasWon or PlayerHasLost is true, then plays the matching
 * end animations and awaits the session event handlers. StopPlaySession ends a running round early
 * and destroys both decks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using TalreLin.School.Activities.CardLine.Card.Model;

namespace TalreLin.School.Activities.CardLine.CardLine {
    public class CardLineManager : MonoBehaviour {
        [Inject]
        private CardManager cardManager;

        [SerializeField]
        [InjectOptional]
        [Tooltip("Warn: might be overriden by injection")]
        private Settings settings;

        [SerializeField]
        private CardLineViewManager viewManager;

        /// <summary>
        /// Not readonly because DealHand replaces it with the list that GetRandomDeck returns.
        /// </summary>
        private List<Card.Model.Card> initialPlayerDeck = new List<Card.Model.Card>();

        private readonly List<Card.Model.Card> initialGameDeck = new List<Card.Model.Card>();

        /// <summary>
        /// Scratch list reused by each candidate operation so the order check can run without
        /// changing the real target deck.
        /// </summary>
        private readonly List<Card.Model.Card> computeDeck = new List<Card.Model.Card>();

        public event Action OnCardRefused;

        public event Action OnCardAccepted;

        public event PlaySessionEventHandler OnPlaySessionBegin;

        public event PlaySessionEventHandler OnPlaySessionComplete;

        public event PlaySessionEventHandler OnPlaySessionLost;

        public event PlaySessionEventHandler OnPlaySessionWin;

        public event PlaySessionEventHandler OnPlaySessionEnd;

        public bool PlaySession { get; private set; }

        public bool PlaySessionComplete { get; private set; }

        public int PlaySessionAvailableTries { get; private set; }

        public int PlaySessionRemainingTries { get; private set; }

        public float PlaySessionTimer { get; private set; }

        public float PlaySessionTime { get; private set; }

        public bool PlayerHasTimeLeft {
            get {
                // A timer of 0 means no time limit, so this stays true. A positive timer counts
                // from PlaySessionTime: with timer 30 and a start at 10 s, it is true at 35 s (25
                // < 30) and false at 41 s. A negative timer makes it always false.
                return PlaySessionTimer == 0 || PlaySessionTimer > 0 && Time.time - PlaySessionTime < PlaySessionTimer;
            }
        }

        public bool PlayerHasWon { get; private set; }

        /// <summary>
        /// True once refused tries use up the budget or time runs out. With availableTries 0 the
        /// round counts as lost as soon as the deal finishes.
        /// </summary>
        public bool PlayerHasLost => PlaySessionRemainingTries == 0 || PlayerHasTimeLeft == false;

        public CardLineViewManager ViewManager => viewManager;

        public Settings CardLineSettings => settings;

        /// <summary>
        /// minValue and maxValue only bound the values of the dealt cards, and playerDeckCount sets
        /// how many cards the player gets. A timer of 0 disables the time limit.
        /// </summary>
        public IEnumerator StartPlaySession(CardBundle bundle, int playerDeckCount = 1,
            float minValue = float.MinValue, float maxValue = float.MaxValue, int availableTries = 1,
            float timer = 0) {
            PlaySession = true;
            PlaySessionComplete = false;

            PlaySessionAvailableTries = availableTries;
            PlaySessionRemainingTries = availableTries;

            PlaySessionTimer = timer;

            PlayerHasWon = false;

            // Removing the handler before DealHand adds it again keeps each round at a single
            // subscription. Removing a handler that was never added is a no-op for C# events.
            viewManager.OnPlayerCandidateOperation -= OnPlayerCandidateOperation;

            viewManager.GameDeck.Collapse();

            viewManager.PlayerDeck.Collapse();

            yield return new WaitForSeconds(0.45f);

            viewManager.GameDeck.ShowBack = true;

            if (viewManager.PlayerDeck.CardCount > 0) {
                yield return viewManager.AnimatePlayerDeckOut();
            }

            yield return new WaitForSeconds(0.8f);

            yield return DealHand(bundle, playerDeckCount, minValue, maxValue);

            // The clock starts only after the deal animations, so dealing time does not count
            // against the timer.
            PlaySessionTime = Time.time;

            // Polled once per frame. Only OnPlayerCandidateOperation (wins and tries) and the
            // clock can end the round here.
            yield return new WaitUntil(() => PlayerHasLost || PlayerHasWon);

            /** End **/

            PlaySessionComplete = true;
            // Locking the deck and ending any drag in progress stops further operations from
            // changing the result while the end animations play.
            viewManager.PlayerDeck.Interactable = false;

            viewManager.StopCardDrag();

            if (OnPlaySessionComplete != null) {
                yield return OnPlaySessionComplete();
            }

            // When the round is lost, the board is flipped face down and collapsed before the
            // player deck leaves.
            if (PlayerHasLost) {
                yield return new WaitForSeconds(1);

                viewManager.GameDeck.ShowBack = true;
                viewManager.GameDeck.Collapse();

                yield return new WaitForSeconds(0.5f);

                yield return viewManager.AnimatePlayerDeckOut();

                yield return new WaitForSeconds(0.25f);

                if (OnPlaySessionLost != null) {
                    yield return OnPlaySessionLost();
                }
            } else {
                yield return viewManager.AnimatePlayerDeckOut();

                yield return new WaitForSeconds(0.15f);

                if (settings.winAudioEnabled) {
                    SoundMgr.PlaySoundOnCam(settings.audioWin, 0.4f);
                }

                yield return viewManager.GameDeck.AnimateSuccess();

                if (OnPlaySessionWin != null) {
                    yield return OnPlaySessionWin();
                }

                yield return viewManager.GameDeck.CollapseAsync();
            }

            if (OnPlaySessionEnd != null) {
                yield return OnPlaySessionEnd();
            }

            PlaySession = false;
        }

        /// <summary>
        /// Throws if no round is running. Unlike the natural end, it fires no session events and
        /// destroys both decks.
        /// </summary>
        public IEnumerator StopPlaySession() {
            if (PlaySession == false) {
                throw new InvalidOperationException("You must have started a play session in order to stop it");
            }

            PlaySession = false;

            viewManager.StopCardDrag();

            viewManager.OnPlayerCandidateOperation -= OnPlayerCandidateOperation;
            viewManager.PlayerDeck.Interactable = false;

            viewManager.GameDeck.Collapse();

            viewManager.PlayerDeck.Collapse();

            yield return viewManager.AnimatePlayerDeckOut();

            viewManager.DestroyGameDeck();

            viewManager.DestroyPlayerDeck();
        }

        private IEnumerator DealHand(CardBundle bundle, int playerDeckCount, float minValue, float maxValue) {
            // The bundle returned by the card manager replaces the argument, and that returned
            // bundle drives the icon and the deal animation.
            bundle = cardManager.SetCardBundle(bundle);

            viewManager.SetBoardIcon(bundle.Icon);

            initialPlayerDeck.Clear();
            initialPlayerDeck = cardManager.GetRandomDeck(playerDeckCount, initialPlayerDeck, minValue, maxValue);

            initialGameDeck.Clear();
            // The game deck starts with a single card, which is the first card the player must
            // place cards around.
            initialGameDeck.Add(cardManager.GetRandomCard(initialPlayerDeck, minValue, maxValue));

            if (initialGameDeck.Count == 0) {
                Debug.LogError("Impossible to create a initial game deck with given constraints");
            }

            viewManager.DestroyGameDeck();
            viewManager.DestroyPlayerDeck();

            viewManager.CreateGameDeck(initialGameDeck, true);
            viewManager.CreatePlayerDeck(initialPlayerDeck);

            // Waits a frame so the freshly created decks exist before they are animated.
            yield return new WaitForEndOfFrame();

            yield return viewManager.AnimateGameDeckDeal(bundle, initialGameDeck[0], minValue, maxValue);

            yield return viewManager.AnimatePlayerDeckIn();

            yield return new WaitForSeconds(0.15f);

            viewManager.PlayerDeck.Expand();

            viewManager.GameDeck.Expand();

            // The player can act only after the handler is attached here and the deck is made
            // interactable, which happens after all deal animations.
            viewManager.OnPlayerCandidateOperation += OnPlayerCandidateOperation;

            viewManager.PlayerDeck.Interactable = true;
        }

        /// <summary>
        /// Works on a copy of the target deck with the candidate inserted at the drop index. For
        /// example, target [2, 5, 9] with candidate 3 at index 1 gives [2, 3, 5, 9]. The card is
        /// accepted if the card manager reports that copy as ordered; otherwise it is refused and
        /// costs one try.
        /// </summary>
        private void OnPlayerCandidateOperation(CardLineViewManager.CardDeckOperationWrapper operation) {
            computeDeck.Clear();
            foreach (var card in operation.targetDeck) {
                computeDeck.Add(card);
            }

            // A drop index at or past the end of the deck appends the candidate instead of
            // inserting it.
            if (operation.index < computeDeck.Count) {
                computeDeck.Insert(operation.index, operation.candidate);
            } else {
                computeDeck.Add(operation.candidate);
            }

            if (cardManager.IsDeckOrdered(computeDeck)) {
                operation.Accept();

                if (OnCardAccepted != null) {
                    OnCardAccepted();
                }
            } else {
                // The try is counted before Refuse is called, so PlayerHasLost can become true on
                // this refusal.
                PlaySessionRemainingTries--;

                operation.Refuse();

                if (OnCardRefused != null) {
                    OnCardRefused();
                }
            }

            // The win is detected after Accept or Refuse has run, when the deck the card came from
            // has no cards left.
            if (operation.operation.transition.source.CardCount == 0) {
                PlayerHasWon = true;
            }
        }

        [Serializable]
        public class Settings {
            public bool winAudioEnabled = true;

            public AudioClip audioLose;

            public AudioClip audioWin;
        }

        public delegate IEnumerator PlaySessionEventHandler();
    }
}
