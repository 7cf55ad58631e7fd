/*
 * Plays one card line session per quiz question. Each new config stops the previous session and
 * loads the card bundle named by the config. It then applies rounding, verification mode and
 * timer, and starts the session with unlimited tries. Every refused card reports a wrong answer,
 * and a won session plays the end feedback and reports a right answer 1.5 seconds later.
 */
using System.Collections;
using TalreLin.School.Activities.CardLine.Card.Model;
using TalreLin.School.Activities.CardLine.CardLine;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;
using Zenject;
using TalreLin.School.Activities.CardLine.View.Timer;
using TalreLin.School.Core.Menus.SuccessfulFeedback;

namespace TalreLin.School.Activities.CardLine.Quiz {
    public class CardLineQuiz : ActivityQuizController<CardLineQuizConfig> {
        [Inject] private CardManager cardManager;
        [Header("CardLine Dependencies")]
        [SerializeField] private CardLineManager cardLine;
        [SerializeField] private TimerView timer;
        [SerializeField] private FeedbackPlayer animEnd;
        [Header("Parameters")]
        [SerializeField, InjectOptional, Tooltip("Warn: might be overriden or set by injection")] private Settings settings = null;

        [System.Serializable] public class Settings {
            public AudioClip audioSpawnHearts;
        }

        public override void ComputeConfig(CardLineQuizConfig config) {
            // Nothing new is started once progression is full.
            if (progressionController.IsFull()) {
                return;
            }

            base.ComputeConfig(config);

            // Stopping coroutines and detaching handlers first keeps the previous question's
            // session from reporting into this one.
            StopAllCoroutines();
            cardLine.OnCardRefused -= OnCardRefused;
            cardLine.OnPlaySessionWin -= OnPlaySessionWin;
            StartCoroutine(StartPlaySession(config));
        }

        IEnumerator StartPlaySession(CardLineQuizConfig config) {
            yield return StopPlaySession();

            string cardType = config.CardType;
            // Some card types get a suffix before loading: "money" becomes "money_kr", and
            // "alphabet" or "time_word" get "_nb-NO".
            cardType += cardType == "money" ? "_kr" : "";
            cardType += cardType == "alphabet" || cardType == "time_word" ? "_nb-NO" : "";
            CardBundle cardBundle = cardManager.LoadCardBundle(cardType);

            int cardCount = config.CardCount;
            float minValue = config.MinValue;
            float maxValue = config.MaxValue;
            float time = (float)config.Timer;

            if (config.Round) {
                cardBundle.Round();
            }

            // An override of 0 keeps the bundle's own mode; any higher value n selects
            // CardVerificationMode n - 1, so 1 maps to the first mode.
            if (config.VerificationModeOverride > 0) {
                cardBundle.VerificationMode = (CardVerificationMode)(config.VerificationModeOverride - 1);
            }

            // The timer is shown and started only for a positive time; otherwise it stays hidden.
            if (time > 0f) {
                timer.gameObject.SetActive((time > 0f));
                StartCoroutine(timer.SpawnAnimation(1f, time));
                timer.Run(time);
            }
            else {
                timer.gameObject.SetActive(false);
            }

            cardLine.CardLineSettings.winAudioEnabled = false;
            cardLine.OnCardRefused += OnCardRefused;
            cardLine.OnPlaySessionWin += OnPlaySessionWin;

            // With int.MaxValue tries, refusals never run out; each one is only reported as a
            // wrong answer.
            yield return cardLine.StartPlaySession(cardBundle, cardCount, minValue, maxValue, int.MaxValue, time);

            cardLine.OnCardRefused -= OnCardRefused;
            cardLine.OnPlaySessionWin -= OnPlaySessionWin;

            if (time > 0f) {
                yield return timer.StartCoroutine(timer.DestroyAnimation(1.0f, false));
            }
        }

        private void OnCardRefused() {
            WrongAnswer();
        }

        private IEnumerator OnPlaySessionWin() {
            // Waits one frame before playing the end feedback.
            yield return null;
            animEnd.Play();
            StartCoroutine(RightAnswerAsync(1.5f));
        }

        IEnumerator RightAnswerAsync(float delay = 1.0f) {
            yield return new WaitForSeconds(delay);
            RightAnswer();
        }

        protected override void WrongAnswer() {
            errorNotifier.DisplayError();
            base.WrongAnswer();
        }

        IEnumerator StopPlaySession() {
            if (cardLine.PlaySession) {
                yield return cardLine.StopPlaySession();
            }
        }
    }
}
