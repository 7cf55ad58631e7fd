/*
 * Demonstrates the card-deck manager on its own. A move is accepted only into the deck named
 * "House". Once no other deck holds cards, the House deck's success animation plays after a
 * two-second delay.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using TalreLin.School.Activities.CardLine.Card.View.Deck;

namespace TalreLin.School.Activities.CardLine.Examples {
    public class CardLineExampleManager : MonoBehaviour {
        [SerializeField]
        private CardDeckManager deckManager;

        public void Start() {
            deckManager.onCandidateOperation += OnCandidateOperation;
        }

        private void OnCandidateOperation(CardDeckOperation operation) {
            if (operation.transition.target.name == "House") {
                operation.Accept();

                // True when every non-House deck is empty, so the move just accepted finished the
                // example.
                if (deckManager.Decks.Where(d => d.name != "House" && d.CardCount > 0).Count() == 0) {
                    StartCoroutine(Delay(2, operation.transition.target.AnimateSuccess()));
                }
            } else {
                operation.Refuse();
            }
        }

        /// <summary>
        /// Waits the given number of seconds, then runs the given routine inside this coroutine.
        /// </summary>
        private IEnumerator Delay(float delay, IEnumerator routine) {
            yield return new WaitForSeconds(delay);
            yield return routine;
        }
    }
}
